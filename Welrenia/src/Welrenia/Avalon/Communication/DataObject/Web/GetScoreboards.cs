using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

/// <summary>
/// POST because the filter lists can be long; list properties default to empty lists so ToString
/// and handlers can enumerate them.
/// </summary>
[DataContract]
[ApiRoute("/avalonweb/GetScoreboards", ERouteVerb.POST)]
public class GetScoreboards : IReturn<GetScoreboardsResponse>
{
    /// <summary>
    /// Returns scoreboards matching the arena name
    /// </summary>
    [DataMember]
    public string ArenaNickname { get; set; }
    
    /// <summary>
    /// Search for matches within the provided range
    /// </summary>
    [DataMember]
    public ESearchRangeType DateLimit { get; set; }
    
    /// <summary>
    /// List of Ids for Classes to return results for
    /// </summary>
    [DataMember]
    public List<int> Classes { get; set; } = new();
    
    /// <summary>
    /// List of player names that must be on the opposite team of the authenticated user
    /// </summary>
    [DataMember]
    public List<string> Foes { get; set; } = new();
    
    /// <summary>
    /// Must be greater than 0. Used in conjunction with ResultLimit to break up the
    /// results into pages.
    /// </summary>
    [DataMember]
    public int Pagination { get; set; } = -1;
    
    /// <summary>
    /// List of player names that must be on the same team as the authenticated user 
    /// </summary>
    [DataMember]
    public List<string> Peers { get; set; } = new();

    /// <summary>
    /// The maximum number of results to return
    /// </summary>
    [DataMember]
    public int ResultLimit { get; set; } = 5;
    
    /// <summary>
    /// Unlike the overview requests, group size here is not nullable and defaults to 0.
    /// </summary>
    [DataMember] public int GroupSize { get; set; }
    
    [DataMember] public ENumberMatchType GroupSizeType { get; set; }
    
    [DataMember] public string HashedUserId { get; set; }

    [DataMember] public bool BroadcastResultsOnly { get; set; }
    
    [DataMember] public bool IncludeRating { get; set; }
    [DataMember] public bool IncludeBroadcastId { get; set; }
    [DataMember] public EScoreboardResultFilter MatchResultFilter { get; set; }
    /// <summary>
    /// Sent alongside HashedUserId; which one the service reads is up to its handler.
    /// </summary>
    [DataMember] public Guid UserId { get; set; }

    /// <summary>
    /// Null lists are replaced with empty ones before joining, so a list cleared by deserialisation
    /// logs as blank instead of throwing. The label uses the response type name.
    /// </summary>
    public override string ToString()
    {
        return
            $"{nameof(GetScoreboardsResponse)} {nameof(IncludeRating)}: {IncludeRating}, {nameof(BroadcastResultsOnly)}: {BroadcastResultsOnly}, {nameof(ArenaNickname)}: {ArenaNickname}, {nameof(Classes)}: {string.Join(",", Classes ?? new List<int>())}, {nameof(DateLimit)}: {DateLimit}, {nameof(Foes)}: {string.Join(",", Foes ?? new List<string>())}, {nameof(GroupSize)}: {GroupSize}, {nameof(GroupSizeType)}: {GroupSizeType}, {nameof(HashedUserId)}: {HashedUserId}, {nameof(IncludeBroadcastId)}: {IncludeBroadcastId}, {nameof(MatchResultFilter)}: {MatchResultFilter}, {nameof(Pagination)}: {Pagination}, {nameof(Peers)}: {string.Join(",", Peers ?? new List<string>())}, {nameof(ResultLimit)}: {ResultLimit}, {nameof(UserId)}: {UserId}";
    }
}
