/*
 * Reply to CreateMacro with the success flag, the created macro's Guid and a free-text message.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class CreateMacroResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }


        /// <summary>
        /// Stays Guid.Empty unless the handler assigns it.
        /// </summary>
        [DataMember]
        public Guid MacroId { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
