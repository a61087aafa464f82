/*
 * Reply to LinkAccount holding the linked account's Guid and a success flag. It declares IResponse
 * but not IHasSuccess.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;
[DataContract]
public class LinkAccountResponse : IResponse
{
  [DataMember]
  public Guid AccountId { get; set; }
  [DataMember]
  public bool Success { get; set; }
}
