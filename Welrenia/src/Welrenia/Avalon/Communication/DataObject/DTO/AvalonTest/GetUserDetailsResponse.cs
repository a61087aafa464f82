/*
 * Reply carrying a user's connection details: last activity time, SignalR connection id, machine
 * Guid and IP address as text. LastActive is nullable, so a missing time stays distinct from any
 * real timestamp.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;


namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest
{
  [DataContract]
  public class GetUserDetailsResponse : IResponse, IHasSuccess
  {
    [DataMember]
    public bool Success { get; set; }

    [DataMember]
    public DateTimeOffset? LastActive { get; set; }

    [DataMember]
    public string SignalRConnectionId { get; set; }

    [DataMember]
    public Guid MachineId { get; set; }

    [DataMember]
    public string IpAddress { get; set; }
  }
}
