/*
 * Code-behind for the home screen. The constructor takes the view model from the DataContext set
 * in XAML and gives it a reference back to this view. Event handlers then pass user actions on to
 * the model. Focus and mouse handlers call CheckFocus, which closes the chat flyout once focus has
 * left the chat controls. Refreshing accounts, closing channels and saving the name are handed to
 * model commands.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Welrenia.Avalon.Client.Extensions;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Client.View.Chat;
using Welrenia.Avalon.Client.View.Flyout;
using log4net;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : IDisposable
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public HomeViewModel Model { get; }

        public HomeView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            // After InitializeComponent the DataContext must be a HomeViewModel; otherwise Model
            // is null and setting View throws.
            Model = DataContext as HomeViewModel;
            Model!.View = this;
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        public void Dispose()
        {
            Model?.Dispose();
        }

        /// <summary>
        /// A locked chat is never closed, even with force. With force it closes at once. Without
        /// it, it closes only if open, focus is inside this view, and the mouse and keyboard focus
        /// are off the chat controls.
        /// </summary>
        public void CheckFocus(bool force = false)
        {
            if (Model.IsChatLocked)
                return;

            if (force ||
                Model.IsChatFlyoutOpen && IsKeyboardFocusWithin && !HomeChatView.IsMouseOver && !ChatExpander.IsKeyboardFocusWithin && !ChatArea.IsKeyboardFocusWithin && !HomeChatView.IsKeyboardFocusWithin)
                Model.IsChatFlyoutOpen = false;
        }

        /// <summary>
        /// The handler takes property-change arguments, not routed ones, and refreshes accounts
        /// only while the sender is visible.
        /// </summary>
        private async void GameLoginDropDownFrameworkElement_OnLoaded(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (sender is FrameworkElement { IsVisible: true })
            {
                await Model.GameService.GameLoginSettings.CmdRefreshAccountsCommand(true);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire while the view is hidden; visible-load work runs only if it is
            // visible now.
            if (!IsVisible)
                return;

            Model.OnLoadedVisible();
        }

        private void LostFocusHandler(object sender, RoutedEventArgs e)
        {
            CheckFocus();
        }

        private void ChatExpander_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CheckFocus();
        }

        private void ChatArea_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Model.IsChatFlyoutOpen = true;
        }

        private async void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: ChatChannelItemModel model })
            {
                await model.CmdCloseChannel();
            }
        }

        /// <summary>
        /// Mouse events from elements inside a DropDownButton close it; elements with no such
        /// ancestor are ignored.
        /// </summary>
        private void EventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement { } element)
            {
                DropDownButton button = element.GetVisualAncestor<DropDownButton>();
                if (button != null)
                {
                    button.IsExpanded = false;
                }
            }
        }

        private void ChatArea_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChatView.TryHandlePreviewKeyDown(e, HomeChatView);
        }

        private void SelfGroupCollectionViewSource_OnFilter(object sender, FilterEventArgs e)
        {

            if (e.Item is Guid id)
            {
                // If the model, login service or user is null, the comparison is against null and
                // every id is accepted.
                e.Accepted = Model?.LoginService?.MyUser?.UserId != id;
            }
        }

        private void EditableName_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking Return handled keeps the field from processing it as well before the
                // name is saved.
                e.Handled = true;

                Model.SaveNameCommand.Execute();
            }
        }
    }
}
