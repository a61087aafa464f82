/*
 * GET request for the current equipment items. It has one flag that controls whether colour data
 * is included in the reply.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Equipment;

[DataContract]
[ApiRoute("/equipment/listequipment", ERouteVerb.GET)]
public class ListEquipmentPreview : IReturn<ListEquipmentPreviewResponse>
{
    /// <summary>
    /// When this is false, the returned items may come without their colour data.
    /// </summary>
    [DataMember]
    public bool IncludeColors { get; set; }
}

[DataContract]
public class ListEquipmentPreviewResponse : IResponse
{
    [DataMember]
    public List<AvalonEquipmentItem> Equipment { get; set; } = new List<AvalonEquipmentItem>();
}
