/*
 * Collects the group membership calls under /group: accepting an invite by group id, accepting or
 * declining a join request by user id, inviting a user, listing groups, removing a user and
 * cancelling an invite. Each request is paired with its response through IReturn. Every response
 * declared here reports Success, though only three implement IHasSuccess. These types sit in the
 * nested RalvoZa.Controllers.Group.Group namespace.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group.Group
{
    [DataContract]
    [ApiRoute("/group/AcceptGroupInvite", ERouteVerb.GET)]
    public class AcceptGroupInvite : IReturn<AcceptGroupInviteResponse>
    {
        [DataMember]
        public Guid GroupId { get; set; }
    }
    
    /// <summary>
    /// Identifies the request by user id, while AcceptGroupInvite identifies its target by group
    /// id.
    /// </summary>
    [DataContract]
    [ApiRoute("/group/AcceptGroupJoinRequest", ERouteVerb.GET)]
    public class AcceptGroupJoinRequest : IReturn<AcceptGroupJoinRequestResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }
    }
    
    [DataContract]
    [ApiRoute("/group/DeclineGroupJoinRequest", ERouteVerb.GET)]
    public class DeclineGroupJoinRequest : IReturn<DeclineGroupJoinRequestResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }
    }
    
    [DataContract]
    public class DeclineGroupJoinRequestResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }

    [DataContract]
    public class AcceptGroupJoinRequestResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }

    [DataContract]
    public class AcceptGroupInviteResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
    
    [DataContract]
    [ApiRoute("/group/InviteToGroup", ERouteVerb.GET)]
    public class InviteToGroup : IReturn<InviteToGroupResponse>
    {
        /// <summary>
        /// The same ForceInvite flag appears on RequestJoinGroup.
        /// </summary>
        [DataMember]
        public bool ForceInvite { get; set; }
        
        [DataMember]
        public Guid UserId { get; set; }
    }

    [DataContract]
    public class InviteToGroupResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
    
    [DataContract]
    [ApiRoute("/group/ListGroup", ERouteVerb.GET)]
    public class ListGroup : IReturn<ListGroupResponse>
    {
        [DataMember]
        public Guid GroupId { get; set; }
    }

    [DataContract]
    public class ListGroupResponse : IResponse
    {
        /// <summary>
        /// Declared as a list, with the element type written in full as
        /// DOL.Controllers.ApiAvalonGroup, although the request names a single GroupId.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<DOL.Controllers.ApiAvalonGroup> Groups { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }

    [DataContract]
    [ApiRoute("/group/RemoveFromGroup", ERouteVerb.GET)]
    public class RemoveFromGroup : IReturn<RemoveFromGroupResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }
    }
    
    /// <summary>
    /// Takes both the invited user and the group, unlike the other user-targeted requests in this
    /// file, which send no group id.
    /// </summary>
    [DataContract]
    [ApiRoute("/group/CancelGroupInvite", ERouteVerb.GET)]
    public class CancelGroupInvite : IReturn<CancelGroupInviteResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }

        [DataMember]
        public Guid GroupId { get; set; }
    }
    
    [DataContract]
    public class CancelGroupInviteResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}
