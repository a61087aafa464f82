/*
 * Code-behind for the draft screen that hands user input and element lifecycle events to a
 * DraftViewModel or to the embedded DraftChatView. The constructor takes the view model from the
 * DataContext set up during InitializeComponent and gives it a back-reference to this view. Loaded
 * handlers on per-player elements use each element's Guid DataContext to ask the view model to
 * refresh that player's data.
 */
using Welrenia.Avalon.Client.View.Chat;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Client.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welrenia.Avalon.Client.View.Draft
{
    /// <summary>
    /// Interaction logic for DraftView.xaml
    /// </summary>
    public partial class DraftView : UserControl
    {
        public DraftViewModel Model { get; }

        public DraftView()
        {
            this.InitializeComponent();
            this.IsVisibleChanged += this.OnIsVisibleChanged;
            // DataContext must already be a DraftViewModel here; otherwise Model is null and the
            // next line throws.
            this.Model = DataContext as DraftViewModel;
            this.Model.View = this;
        }

        private void OnIsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Runs on every visibility change, hiding as well as showing, so OnVisible gets both.
            this.Model.OnVisible();
        }

        private async void HomeChatTextBox_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Enter sends the draft chat's current message; the key event is not marked
                // handled.
                await DraftChatView.Model.CmdSendMessageCommand(null);
            }
        }

        private async void ClassHistoryFrameworkElement_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (sender is FrameworkElement frameworkElement && frameworkElement.IsVisible)
                {
                    if (frameworkElement.DataContext is Guid userId && userId != Guid.Empty)
                    {
                        // A user id with no matching entry in the group list does nothing.
                        var redTeamViewModel = GroupService.Instance.Users.FirstOrDefault(o => userId == o.UserId);

                        if (redTeamViewModel != null)
                        {
                            // Any exception from the lookup or the update is caught and ignored.
                            await Model.UpdatePlayerCompositeClasses(redTeamViewModel.ArenaNickname);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        private async void MatchHistoryFrameworkElement_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unlike the class-history handler, an empty Guid is not filtered out here.
            if (sender is FrameworkElement frameworkElement && frameworkElement.IsVisible)
                if (frameworkElement.DataContext is Guid userId)
                {
                    await Model.UpdatePlayerComposite(userId, false);
                }
        }

        private void UIElement_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ChatView.TryHandlePreviewKeyDown(e, DraftChatView);
        }

        private void DraftListViewItemDoubleClickEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListViewItem)
            {
                Model.ShareSuggestCommand.Execute();
            }
        }
    }
}
