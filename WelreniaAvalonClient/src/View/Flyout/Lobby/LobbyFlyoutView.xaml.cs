/*
 * Picks display templates for lobby entries and lobby game modes, and backs a lobby flyout that
 * hands its bound lobby to its view model. Moving the mouse over a list item with the left button
 * held starts a drag and shows a popup through the view model while the drag runs. Dropping a user
 * item onto the red or blue team grid adds that user to team 0 or 1 through the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalvoZa.Controllers.Lobby;
using Welrenia.Avalon.Client.View.Home;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Flyout.Lobby;

public class LobbySettingVisibilityDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate FriendsOnlyTemplate { get; set; }
    public DataTemplate PasswordedTemplate { get; set; }
    public DataTemplate PublicTemplate { get; set; }

    /// <summary>
    /// The password flag is checked before visibility, so a passworded Friends or Public lobby
    /// still gets PasswordedTemplate. Private visibility also maps to PasswordedTemplate. Non-lobby
    /// items and any other visibility value fall back to the base selector.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is LobbyItemModel lobbyItem)
        {
            if (lobbyItem.LobbySettings.IsPassworded)
            {
                return this.PasswordedTemplate;
            }
            switch (lobbyItem.LobbySettings.LobbyVisibility)
            {
                case RalvoZa.Controllers.Lobby.Lobby.ELobbyVisibility.Friends:
                    return this.FriendsOnlyTemplate;
                case RalvoZa.Controllers.Lobby.Lobby.ELobbyVisibility.Public:
                    return this.PublicTemplate;
                case RalvoZa.Controllers.Lobby.Lobby.ELobbyVisibility.Private:
                    return this.PasswordedTemplate;
            }
        }

        return base.SelectTemplate(item, container);
    }
}

public class LobbyGameModeDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate CaptainDraftTemplate { get; set; }
    public DataTemplate DefaultTemplate { get; set; }
    public DataTemplate TeamsTemplate { get; set; }

    /// <summary>
    /// Only Captain_Draft and Teams have their own templates. Any other mode, or an item that is
    /// not this enum, gets DefaultTemplate.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is RalvoZa.Controllers.Lobby.Lobby.ELobbyGameMode lobbyGameMode)
        {
            switch (lobbyGameMode)
            {
                case RalvoZa.Controllers.Lobby.Lobby.ELobbyGameMode.Captain_Draft:
                    return this.CaptainDraftTemplate;
                case RalvoZa.Controllers.Lobby.Lobby.ELobbyGameMode.Teams:
                    return this.TeamsTemplate;
            }
        }

        return this.DefaultTemplate;
    }
}

/// <summary>
///     Interaction logic for LobbyFlyoutView.xaml
/// </summary>
public partial class LobbyFlyoutView : MahApps.Metro.Controls.Flyout
{
    /// <summary>
    /// When this property changes, for example through a XAML binding, the callback pushes the new
    /// lobby into the view model.
    /// </summary>
    public static readonly DependencyProperty CurrentLobbyProperty = DependencyProperty.Register(
        "CurrentLobby", typeof(LobbyItemModel), typeof(LobbyFlyoutView),
        new PropertyMetadata(null, LobbyPropertyChangedCallback));

    public LobbyFlyoutView()
    {
        this.InitializeComponent();
        // The DataContext set in XAML must already be a LobbyFlyoutViewModel here, otherwise the
        // next line throws NullReferenceException.
        this.Model = this.DataContext as LobbyFlyoutViewModel;
        this.Model.View = this;
    }

    public LobbyItemModel CurrentLobby
    {
        get => (LobbyItemModel)this.GetValue(CurrentLobbyProperty);
        set => this.SetValue(CurrentLobbyProperty, value);
    }

    public LobbyFlyoutViewModel Model { get; }

    private static void LobbyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Reads the value back through the CLR property, which returns the same value as
        // e.NewValue.
        if (d is LobbyFlyoutView flyout) flyout.Model.CurrentLobby = flyout.CurrentLobby;
    }

    private void MouseMoveEventSetter_OnHandler(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
            if (sender is ListViewItem draggedItem)
            {
                // The popup is shown before the drag because DoDragDrop blocks until the drop
                // completes or is cancelled.
                this.Model.IsPopupVisible = true;
                this.Model.PopupItem = draggedItem.DataContext;

                DragDrop.DoDragDrop(draggedItem, draggedItem, DragDropEffects.Move);

                // Runs after the drop or cancel, so the popup is cleared in both cases.
                this.Model.IsPopupVisible = false;
                this.Model.PopupItem = null;
            }
    }

    private void UserItemDrop(object sender, DragEventArgs e)
    {
        try
        {
            if (sender is Grid targetContainer)
            {
                // DoDragDrop passed the ListViewItem itself as the payload, so the data is looked
                // up by that type.
                if (e?.Data?.GetData(typeof(ListViewItem)) is ListViewItem droppedData)
                {
                    if (droppedData.DataContext is UserItemModel data)
                    {
                        // Grids named neither RedTeamGrid nor BlueTeamGrid leave the user
                        // unassigned.
                        if (targetContainer.Name == "RedTeamGrid")
                            this.Model.CmdAddTeamMemberCommand(data, 0);
                        else if (targetContainer.Name == "BlueTeamGrid")
                            this.Model.CmdAddTeamMemberCommand(data, 1);
                    }
                    else
                    {
                        // When the dropped item's DataContext is not a user, the event is marked
                        // handled and a plain object is set as the drag data.
                        e.Handled = true;
                        e.Data.SetData(new Object());
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void MainGridPreviewDragOver(object sender, DragEventArgs e)
    {
        try
        {
            // The rest of the handler runs only while a drag started in this view is showing the
            // popup.
            if (this.Model.IsPopupVisible)
            {
                Point p = e.GetPosition(this);
            }
        }
        catch (Exception ex)
        {
        }
    }

}
