/*
 * Reply carrying class overview rows with an Error string and a Success flag; OverviewItems has no
 * initialiser and starts null.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetClassOverviewResponse : IResponse, IHasSuccess
{
    [DataMember] public string Error { get; set; }
    [DataMember] public List<ClassOverviewItem> OverviewItems { get; set; }
    [DataMember] public bool Success { get; set; }
}
