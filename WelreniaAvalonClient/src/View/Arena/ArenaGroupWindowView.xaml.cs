/*
 * Code-behind for a WPF control that shows one team's observed players. The Group and IsRedTeam
 * dependency properties let the XAML bind the member list and the team side. The members' context
 * menu opens only while overlay edit mode is on. A double-click on a member sends a JumpObserver
 * request for that member's user id through an authenticated client from LoginService.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using RalvoZa.Controllers.Group;

namespace Welrenia.Avalon.Client.View.Arena;

public partial class ArenaGroupWindowView
{
    public static readonly DependencyProperty GroupProperty = DependencyProperty.Register(name: nameof(Group), propertyType: typeof(ObservableCollection<ObserverUserItemModel>), ownerType: typeof(ArenaGroupWindowView),
        new PropertyMetadata(default(ObservableCollection<ObserverUserItemModel>)));

    public static readonly DependencyProperty IsRedTeamProperty = DependencyProperty.Register("IsRedTeam", typeof(bool), typeof(ArenaGroupWindowView), new PropertyMetadata(default(bool)));

    public ObservableCollection<ObserverUserItemModel> Group
    {
        get => (ObservableCollection<ObserverUserItemModel>)GetValue(GroupProperty);
        set => SetValue(GroupProperty, value);
    }

    public bool IsRedTeam
    {
        get => (bool)GetValue(IsRedTeamProperty);
        set => SetValue(IsRedTeamProperty, value);
    }

    public ArenaGroupWindowViewModel Model { get; set; }

    public ArenaGroupWindowView()
    {
        InitializeComponent();
        // The DataContext is whatever InitializeComponent set up from the XAML. The as-cast leaves
        // Model null if it is absent or of another type.
        Model = DataContext as ArenaGroupWindowViewModel;
    }

    private void TeamOverlayContextMenu_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        if (ConfigManager.Instance.RuntimeSettings.RuntimeOverlaySettings.IsOverlayEditMode) return;

        // Marking the event handled stops WPF from opening the menu, so no menu appears outside
        // edit mode.
        e.Handled = true;
    }
    
    [SuppressMessage("Usage", "VSTHRD100:Avoid async void methods")]
    private async void GroupMember_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Any exception, including a failed request, is caught and discarded. The async void
        // handler therefore never throws into the dispatcher, and the user sees no error.
        try
        {
            // ClickCount is 2 on the second click of a double-click, so single clicks do nothing.
            if (e.ClickCount == 2)
                if (sender is FrameworkElement { } element && element.DataContext is ObserverUserItemModel userModel)
                {
                    var service = LoginService.Instance;
                    // The client is disposed when this block ends, after the awaited request
                    // completes.
                    using var client = service.GetDefaultAuthClient();
                    await HttpUtil.Request<JumpObserverResponse>(client, new JumpObserver { TargetUserId = userModel.UserId });
                }
        }
        catch (Exception)
        {
        }
    }
}
