using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

/// <summary>
/// A GET request that deletes; it carries the api password as a field.
/// </summary>
[DataContract]
[ApiRoute("/avalonweb/DeleteAvalonAccounts", ERouteVerb.GET)]
public class DeleteAvalonAccounts : IReturn<DeleteAvalonAccountsResponse>
{
    /// <summary>
    /// Only the provided account will be deleted
    /// </summary>
    [DataMember]
    public Guid AccountId { get; set; }
    
    /// <summary>
    /// Required - Matches api password
    /// </summary>
    [DataMember]
    public string DbPassword { get; set; }

}
