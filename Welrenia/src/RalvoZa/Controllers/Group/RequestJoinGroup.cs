/*
 * Asks to join a group by group id with a ForceInvite flag; the response returns Success and a
 * user id.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/group/requestjoingroup", ERouteVerb.GET)]
    public class RequestJoinGroup : IReturn<RequestJoinGroupResponse>
    {
        [DataMember]
        public Guid GroupId { get; set; }
        
        [DataMember]
        public bool ForceInvite { get; set; }
    }

    [DataContract]
    public class RequestJoinGroupResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public Guid UserId { get; set; }
    }
}
