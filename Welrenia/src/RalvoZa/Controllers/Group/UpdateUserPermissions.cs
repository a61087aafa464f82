/*
 * Sets allowed and denied permission values for a user id over GET under /admin. Unlike
 * GetUserPermissions, no member here carries a DataMember or DataContract mark.
 */
using System;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [ApiRoute("/admin/UpdateUserPermissions", ERouteVerb.GET)]
    public class UpdateUserPermissions : IReturn<UpdateUserPermissionsResponse>
    {
        public int AllowedPermissions { get; set; }
        
        public int DeniedPermissions { get; set; }
        
        public Guid UserId { get; set; }
    }

    public class UpdateUserPermissionsResponse : IResponse, IHasSuccess
    {
        public bool Success { get; set; }
    }
}
