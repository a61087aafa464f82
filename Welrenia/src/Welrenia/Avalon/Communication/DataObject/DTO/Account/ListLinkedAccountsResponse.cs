using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;

#region User Onboarding and Account Management
/// <summary>
/// Since hubs do not support return values, this needs to be an event subscribed to by the client.
/// </summary>
public class ListLinkedAccountsUpdate
{
}


/// <summary>
/// The linked accounts and guilds for one user; the types match the pushed update sent through the
/// hub.
/// </summary>
[DataContract]
public class ListLinkedAccountsResponse : IResponse, IHasSuccess
{
  [DataMember]
  public List<AvalonDaocAccount> Accounts { get; set; }

  [DataMember]
  public List<AvalonGuild> Guilds { get; set; }

  [DataMember]
  public bool Success { get; set; }
}
#endregion
