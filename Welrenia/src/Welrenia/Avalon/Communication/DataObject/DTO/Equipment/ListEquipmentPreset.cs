/*
 * GET request with no input that returns the stored equipment presets as a list. The list has no
 * initializer and may be null.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Equipment;

[DataContract]
[ApiRoute("/equipment/listpresets", ERouteVerb.GET)]
public class ListEquipmentPreset : IReturn<ListEquipmentPresetResponse>
{
}

[DataContract]
public class ListEquipmentPresetResponse : IResponse
{
    [DataMember]
    public List<AvalonEquipmentPreset> Presets { get; set; }
}
