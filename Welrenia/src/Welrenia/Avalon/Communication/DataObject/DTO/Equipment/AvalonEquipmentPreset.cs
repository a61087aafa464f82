/*
 * A named equipment preset with its list of items. The item list starts empty so it is never null
 * on construction.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Equipment;

[DataContract]
public class AvalonEquipmentPreset : IAvalonEquipmentPreset
{
    [DataMember]
    public string PresetName { get; set; }
    
    [DataMember]
    public List<AvalonEquipmentItem> Equipment { get; set; } = new List<AvalonEquipmentItem>();
}
