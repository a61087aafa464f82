using RalvoZa.Controllers.Group;
using Welrenia.Avalon.Client.View.Home;
using Xunit;

namespace Welrenia.Tests.Tools;

public class ManagementTests
{
    [Fact]
    public void PermissionRows_ShowAllowDenyOrUnset_DenyWinning()
    {
        var user = new ManagementUserItemModel();

        // Change_Avatar is in both masks, and its Deny row shows that deny overrides allow.
        user.LoadPermissions(new GetUserPermissionsResponse
        {
            AllowedPermissions = (int)(EAvalonPermission.Change_Name | EAvalonPermission.Change_Avatar),
            DeniedPermissions = (int)EAvalonPermission.Change_Avatar,
            Success = true
        });

        // Single fails if a permission has no row or more than one.
        EPermissionValue Row(EAvalonPermission p) => user.UserPermissions.Single(o => o.PermissionType == p).Permission;
        Assert.Equal(EPermissionValue.Allow, Row(EAvalonPermission.Change_Name));
        Assert.Equal(EPermissionValue.Deny, Row(EAvalonPermission.Change_Avatar));
        // A permission in neither mask shows as Unset.
        Assert.Equal(EPermissionValue.Unset, Row(EAvalonPermission.Create_Lobby));
    }
}
