/*
 * Reply to GetScoreboardsByMatchId; Scoardboards has no initialiser, so it stays null until a list
 * is assigned.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetScoreboardsByMatchIdResponse : IResponse, IHasSuccess
{
    [DataMember] public List<LegacyScoardboard> Scoardboards { get; set; }
    [DataMember] public bool Success { get; set; }
}
