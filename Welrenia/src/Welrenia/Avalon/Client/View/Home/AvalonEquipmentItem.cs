/*
 * Serializable equipment item with colour, model, name, slot, emblem flag and categories.
 * NotMapped makes an entity-mapping layer skip Categories, while serialization still includes it.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

#endregion

namespace Welrenia.Avalon.Client.View.Home;

[DataContract]
public class AvalonEquipmentItem : IApiEquipmentItem
{
	[DataMember]
	public int            Color         { get; set; }
	[DataMember]
	public string         Name          { get; set; }
	[DataMember]
	public int            Model         { get; set; }
	[DataMember]
	[NotMapped]
	public string[]       Categories    { get; set; }
	[DataMember]
	public EAvalonEquipmentSlot EquipmentSlot { get; set; }
	[DataMember]
	public bool           IsEmblemed    { get; set; }
}
