/*
 * Reply to GetLegacyUser pairing an AvalonApiUser with a success flag exposed through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
[DataContract]
public class GetLegacyUserResponse : IResponse, IHasSuccess
{

  [DataMember]
  public AvalonApiUser User { get; set; }
  [DataMember]
  public bool Success { get; set; }
}
