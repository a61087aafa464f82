/*
 * Reply to SetLinkedAccountDefault carrying only a success flag exposed through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;
[DataContract]
public class SetLinkedAccountDefaultResponse : IResponse, IHasSuccess
{
  [DataMember]
  public bool Success { get; set; }
}
