/*
 * Reply to GetHomeStatus holding one Test string and, unlike most replies here, no success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
[DataContract]
public class GetHomeStatusResponse : IResponse
{
  [DataMember]
  public string Test { get; set; }
}
