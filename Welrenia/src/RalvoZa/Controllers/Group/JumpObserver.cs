/*
 * Declares the arena jump-observer call: the request carries only a target user id, and the
 * response carries only a success flag through IHasSuccess.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/arena/JumpObserver", ERouteVerb.GET)]
    public class JumpObserver : IReturn<JumpObserverResponse>
    {
        [DataMember]
        public Guid TargetUserId { get; set; }
    }

    [DataContract]
    public class JumpObserverResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}
