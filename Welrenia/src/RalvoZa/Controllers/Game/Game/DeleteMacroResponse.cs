/*
 * Reply to DeleteMacro; a single success flag, readable directly or through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class DeleteMacroResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}
