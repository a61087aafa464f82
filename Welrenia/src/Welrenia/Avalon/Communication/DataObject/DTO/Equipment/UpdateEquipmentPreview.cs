/*
 * PATCH request that sends a list of equipment items to update the current equipment. Its
 * SaveComplete flag goes along in the same message.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Equipment;

[DataContract]
[ApiRoute("equipment/updateequipment", ERouteVerb.PATCH)]
public class UpdateEquipmentPreview : IReturn<UpdateEquipmentPreviewResponse>
{
    [DataMember]
    public List<AvalonEquipmentItem> Items { get; set; }
    /// <summary>
    /// SaveComplete is sent next to the item list, so several calls can send items before one call
    /// marks the save as finished.
    /// </summary>
    [DataMember]
    public bool SaveComplete { get; set; }
}

[DataContract]
public class UpdateEquipmentPreviewResponse : IResponse
{
    [DataMember]
    public bool Success { get; set; }
}
