/*
 * Request for GET /avalonweb/GetScoreboardsByMatchId, selecting scoreboards by one integer match
 * id.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute("/avalonweb/GetScoreboardsByMatchId", ERouteVerb.GET)]
public class GetScoreboardsByMatchId : IReturn<GetScoreboardsByMatchIdResponse>
{
    /// <summary>
    /// The Id of the match the scoreboard is for
    /// </summary>
    [DataMember] public int MatchId { get; set; }
    
    /// <summary>
    /// Renders, for example, as "GetScoreboardsByMatchId MatchId: 42".
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(GetScoreboardsByMatchId)} {nameof(MatchId)}: {MatchId}";
    }
}
