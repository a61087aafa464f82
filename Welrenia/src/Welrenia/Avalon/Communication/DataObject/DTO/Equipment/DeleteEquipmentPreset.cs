/*
 * DELETE request that removes the equipment preset whose name it carries. Presets are matched by
 * name here, not by an id.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Equipment;

[DataContract]
[ApiRoute("/equipment/deletepreset", ERouteVerb.DELETE)]
public class DeleteEquipmentPreset : IReturn<DeleteEquipmentPresetResponse>
{
    [DataMember]
    public string PresetName { get; set; }
}

[DataContract]
public class DeleteEquipmentPresetResponse : IResponse
{
    [DataMember]
    public bool Success { get; set; }
}
