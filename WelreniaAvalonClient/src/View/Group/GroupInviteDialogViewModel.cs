/*
 * View model for a group invite dialog. Setting GroupId selects the group from
 * GroupService.Instance.Groups and raises changes for GroupId, Group and IsInvitePending. It also
 * subscribes to that group's GroupDeleted event, whose handler re-raises Group and IsInvitePending
 * through ThreadUtil.InvokeIfNecessary. Group, IsInvitePending and IsAllowFriendOnlyInvite are
 * computed on every read rather than stored. One command ignores or unignores the group's leader
 * through the current HomeViewModel. The other flips the friend-only invite setting and saves it
 * through the current SettingsViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Settings;
using Welrenia.Avalon.Client.View.Home;
using log4net;
using Prism.Commands;
namespace Welrenia.Avalon.Client.View.Group;

public class GroupInviteDialogViewModel : INotifyPropertyChanged
{
    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly LoginService _loginService;
    private Guid _groupId;
    private DelegateCommand _toggleAllowFriendInviteCommand;
    private DelegateCommand _toggleIgnoreUserCommand;

    public GroupInviteDialogViewModel(LoginService loginService)
    {
        _loginService = loginService;
    }

    /// <summary>
    /// Returns null when no group in the service has the current id.
    /// </summary>
    public GroupItemModel Group => GroupService.Instance.Groups.FirstOrDefault(o => o.GroupId == GroupId);
    public Guid GroupId
    {
        get => _groupId;
        set
        {
            _groupId = value;
            OnPropertyChanged(nameof(GroupId));
            OnPropertyChanged(nameof(Group));
            OnPropertyChanged(nameof(IsInvitePending));
            
            // Reading Group here runs the lookup again. The subscription is made only when a group
            // was found.
            if (Group != null)
            {
                Group.GroupDeleted += GroupOnGroupDeleted;
            }
        }
    }

    /// <summary>
    /// Comparing with == true turns a missing LoginService instance or missing settings into false.
    /// </summary>
    public bool IsAllowFriendOnlyInvite => LoginService.Instance?.UserSettings?.IsOnlyAcceptInviteFromFriend == true;
    /// <summary>
    /// Returns false when the group cannot be found. Otherwise it is true only while the signed-in
    /// user's id is in the group's PendingIds.
    /// </summary>
    public bool IsInvitePending => Group != null && Group.PendingIds.Contains(LoginService.Instance.MyUser.UserId);
    
    /// <summary>
    /// Both commands are built on first read and cached in their fields, so every binding gets the
    /// same instance.
    /// </summary>
    public DelegateCommand ToggleAllowFriendInviteCommand =>
       _toggleAllowFriendInviteCommand ?? (_toggleAllowFriendInviteCommand = new DelegateCommand(async () =>
       {
           await CmdToggleAllowFriendInviteCommand();
       }));
    public DelegateCommand ToggleIgnoreUserCommand =>
        _toggleIgnoreUserCommand ?? (_toggleIgnoreUserCommand = new DelegateCommand(async () =>
        {
            await CmdToggleIgnoreUserCommand();
        }));
    public GroupInviteDialogView View { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    public async Task CmdToggleIgnoreUserCommand()
    {
        // The invite comes from the group leader, so the leader is the user ignored or unignored
        // through the home view's commands.
        var leader = Group?.Leader;
        if (leader == null) return;

        if (leader.IsIgnored)
            await HomeViewModel.CurrentHomeViewModel.CmdUnignoreUserCommand(leader);
        else
            await HomeViewModel.CurrentHomeViewModel.CmdIgnoreUserCommand(leader);
    }
    
    public async Task CmdToggleAllowFriendInviteCommand()
    {
        // The in-memory setting is flipped before saving. If the save throws, the flag stays
        // flipped and IsAllowFriendOnlyInvite is not re-raised.
        LoginService.Instance.UserSettings.IsOnlyAcceptInviteFromFriend = !LoginService.Instance.UserSettings.IsOnlyAcceptInviteFromFriend;
        await SettingsViewModel.CurrentSettingsViewModel.CmdSaveSettings();
        
        // The notification is needed because the property reads the setting on each access and has
        // no field that a setter could notify from.
        OnPropertyChanged(nameof(IsAllowFriendOnlyInvite));

    }
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    private void GroupOnGroupDeleted()
    {
        // Nothing is cached, so re-raising makes bindings repeat the lookup. That lookup returns
        // null once the deleted group is no longer in the service's list.
        ThreadUtil.InvokeIfNecessary(() =>
        {
            OnPropertyChanged(nameof(Group));
            OnPropertyChanged(nameof(IsInvitePending));
        });
    }
}
