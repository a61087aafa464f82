/*
 * Declares the call that names a group leader: a GET on /group/MakeGroupLeader that takes one user
 * id and is answered by a response implementing IHasSuccess.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/group/MakeGroupLeader", ERouteVerb.GET)]
    public class MakeGroupLeader : IReturn<MakeGroupLeaderResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }
    }

    [DataContract]
    public class MakeGroupLeaderResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}
