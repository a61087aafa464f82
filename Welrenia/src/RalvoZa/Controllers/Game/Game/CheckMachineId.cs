/*
 * Request for GET /user/CheckMachineId carrying one machine Guid; the reply reports success, an
 * error text and an address.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/CheckMachineId", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class CheckMachineId : IReturn<CheckMachineIdResponse>
    {
        /// <summary>
        /// Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid MachineId { get; set; }
    }
}
