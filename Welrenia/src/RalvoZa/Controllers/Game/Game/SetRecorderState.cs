/*
 * Request for GET /macro/SetRecorderState that sets an ERecorderState value for one macro Guid.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/macro/SetRecorderState", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class SetRecorderState : IReturn<SetRecorderStateResponse>
    {
        [DataMember]
        public Guid MacroId { get; set; }

        /// <summary>
        /// Enum value; when unset it holds the enum's zero value.
        /// </summary>
        [DataMember]
        public ERecorderState State { get; set; }
    }
}
