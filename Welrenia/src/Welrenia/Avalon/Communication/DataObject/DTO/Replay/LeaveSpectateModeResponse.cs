/*
 * Reply to LeaveSpectateMode, holding only the Success flag that IHasSuccess requires.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

[DataContract]
public class LeaveSpectateModeResponse : IResponse, IHasSuccess
{
    [DataMember] public bool Success { get; set; }
}
