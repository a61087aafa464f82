/*
 * Reply to FlipCoinRequest with a success flag plus a TimeSpan and an int ticker value, each
 * written as a DataMember.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;
[DataContract]
public class FlipCoinRequestResponse : IResponse, IHasSuccess
{
    [DataMember] public bool Success { get; set; }
    [DataMember] public TimeSpan TickerTimespan { get; set; }
    [DataMember] public int TickerMovement { get; set; }
}
