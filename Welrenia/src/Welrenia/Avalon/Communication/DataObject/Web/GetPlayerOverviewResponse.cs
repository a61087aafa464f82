/*
 * Reply listing player overview rows with a Success flag; OverviewItems starts as an empty list
 * rather than null.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetPlayerOverviewResponse : IResponse, IHasSuccess
{
    [DataMember] public bool Success { get; set; }
    [DataMember] public List<PlayerOverviewItem> OverviewItems { get; set; } = new List<PlayerOverviewItem>();
}
