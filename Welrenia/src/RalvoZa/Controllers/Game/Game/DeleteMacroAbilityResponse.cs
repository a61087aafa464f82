/*
 * Reply to DeleteMacroAbility holding only the success flag, also readable through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class DeleteMacroAbilityResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}
