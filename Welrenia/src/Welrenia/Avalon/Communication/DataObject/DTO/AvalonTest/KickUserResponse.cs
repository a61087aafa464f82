/*
 * Reply to KickUser with a single success flag exposed through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
[DataContract]
public class KickUserResponse : IResponse, IHasSuccess
{
  [DataMember]
  public bool Success { get; set; }
}
