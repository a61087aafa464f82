/*
 * PUT request that sends a whole preset, with its name and item list, to be saved. The response
 * carries only a Success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Equipment;

[DataContract]
[ApiRoute("/equipment/updatepreset", ERouteVerb.PUT)]
public class UpdateEquipmentPreset : IReturn<UpdateEquipmentPresetResponse>
{
    [DataMember]
    public AvalonEquipmentPreset Preset { get; set; }
}

[DataContract]
public class UpdateEquipmentPresetResponse : IResponse
{
    [DataMember]
    public bool Success { get; set; }
}
