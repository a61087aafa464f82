/*
 * Reads allowed and denied permission values for a user; the response returns them as two plain
 * ints with a success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    /// <summary>
    /// Carries DataMember marks but no DataContract attribute, and its response has neither.
    /// </summary>
    [ApiRoute("/admin/GetUserPermissions", ERouteVerb.GET)]
    public class GetUserPermissions : IReturn<GetUserPermissionsResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }
        
        [DataMember]
        public bool IncludeEffective { get; set; } = false;
    }

    public class GetUserPermissionsResponse : IResponse, IHasSuccess
    {
        public int AllowedPermissions { get; set; }
        
        public int DeniedPermissions { get; set; }
        
        public bool Success { get; set; }
    }
}
