/*
 * Request for POST /avalonweb/PublishScoreboard that submits an array of LegacyScoardboard records
 * together with the DbPassword.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute("/avalonweb/PublishScoreboard", ERouteVerb.POST)]
public class PublishScoreboard : IReturn<PublishScoreboardResponse>
{
    /// <summary>
    /// Required - Matches api password
    /// </summary>
    [DataMember]
    public string DbPassword { get; set; }

    /// <summary>
    /// This is an array, unlike the List used by the scoreboard replies.
    /// </summary>
    [DataMember]
    public LegacyScoardboard[] Scoardboards { get; set; }
}
