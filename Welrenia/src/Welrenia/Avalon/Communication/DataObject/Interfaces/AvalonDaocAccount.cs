namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

/// <summary>
/// Linked game account with its characters; Characters may be null when none were sent.
/// </summary>
public class AvalonDaocAccount : IApiDaocLinkedAccount
{
    public List<AvalonCharacter> Characters { get; set; }

    /// <summary>
    /// Date of creation from the server's perspective
    /// </summary>
    public DateTimeOffset? DateCreated { get; set; }

    /// <summary>
    /// Date of modification from the server's perspective
    /// </summary>
    public DateTimeOffset? DateModified { get; set; }

    /// <summary>
    /// The internal unique ID of this object in the database. Not intended to be
    /// shared with other people to use as a means of unique identification.
    /// </summary>
    public Guid InternalId { get; set; }

    /// <summary>
    /// Short key associated with this account in the database
    /// </summary>
    public Guid? AccountId { get; set; }

    /// <summary>
    /// Account credentials travel with this object, so log it with care.
    /// </summary>
    public string AccountName { get; set; }

    public string AccountPassword { get; set; }

    /// <summary>
    /// Owner of the account; AccountId stays null until the database assigns it.
    /// </summary>
    public Guid UserId { get; set; }
    
    public string ArenaNickname { get; set; }

    public bool IsDefault { get; set; }

}
