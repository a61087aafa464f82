/*
 * Reply to GetScoreboards; Scoardboards starts as an empty list, so callers see an empty list
 * rather than null until it is replaced.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetScoreboardsResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
    
    [DataMember]
    public List<LegacyScoardboard> Scoardboards { get; set; } = new ();
}
