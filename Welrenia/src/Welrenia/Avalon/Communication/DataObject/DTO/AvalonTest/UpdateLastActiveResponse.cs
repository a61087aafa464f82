/*
 * Reply to UpdateLastActive carrying one success flag exposed through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
[DataContract]
public class UpdateLastActiveResponse : IResponse, IHasSuccess
{
    [DataMember] public bool Success { get; set; }
}
