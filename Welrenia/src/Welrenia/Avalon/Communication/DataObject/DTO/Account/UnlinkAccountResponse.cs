/*
 * Reply to UnlinkAccount with a single success flag, declared in a block-scoped namespace.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account
{
  [DataContract]
  public class UnlinkAccountResponse : IResponse, IHasSuccess
  {
    [DataMember]
    public bool Success { get; set; }
  }
}
