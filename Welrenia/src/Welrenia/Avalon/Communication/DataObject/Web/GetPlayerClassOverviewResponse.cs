/*
 * Reply carrying per-player class overview rows with an Error string and a Success flag;
 * OverviewItems starts null unless it is set.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetPlayerClassOverviewResponse : IResponse, IHasSuccess
{
    [DataMember] public string Error { get; set; }
    [DataMember] public List<PlayerClassOverviewItem> OverviewItems { get; set; }
    [DataMember] public bool Success { get; set; }
}
