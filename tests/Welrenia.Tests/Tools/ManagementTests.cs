using RalvoZa.Controllers.Group;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.View.Management;
using Xunit;

namespace Welrenia.Tests.Tools;

public class ManagementTests
{
    [Fact]
    public void PermissionRows_ShowAllowDenyOrUnset_DenyWinning()
    {
        var user = new ManagementUserItemModel();

        user.LoadPermissions(new GetUserPermissionsResponse
        {
            AllowedPermissions = (int)(EAvalonPermission.Change_Name | EAvalonPermission.Change_Avatar),
            DeniedPermissions = (int)EAvalonPermission.Change_Avatar,
            Success = true
        });

        EPermissionValue Row(EAvalonPermission p) => user.UserPermissions.Single(o => o.PermissionType == p).Permission;
        Assert.Equal(EPermissionValue.Allow, Row(EAvalonPermission.Change_Name));
        Assert.Equal(EPermissionValue.Deny, Row(EAvalonPermission.Change_Avatar));
        Assert.Equal(EPermissionValue.Unset, Row(EAvalonPermission.Create_Lobby));
    }

    [Fact]
    public void DiscordUser_SelectionIsStamped_SoTheLastSelectedCanBeFound()
    {
        var first = new AvalonDiscordUserItemModel { IsSelected = true };
        Thread.Sleep(5);
        var second = new AvalonDiscordUserItemModel { IsSelected = true };
        var stamp = second.SelectedTime;

        second.IsSelected = false;

        Assert.True(first.SelectedTime < stamp);
        Assert.Equal(stamp, second.SelectedTime);
    }
}
