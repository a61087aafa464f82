/*
 * Reply for destroying a draft, carrying only a success flag exposed through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;
[DataContract]
public class DestroyDraftResponse : IResponse, IHasSuccess
{
    [DataMember] public bool Success { get; set; }
}
