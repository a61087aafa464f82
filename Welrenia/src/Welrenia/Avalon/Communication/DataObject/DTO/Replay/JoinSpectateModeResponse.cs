/*
 * Reply to JoinSpectateMode, reporting the outcome through its single Success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

[DataContract]
public class JoinSpectateModeResponse : IResponse, IHasSuccess
{
    [DataMember] public bool Success { get; set; }
}
