/*
 * Hosts the chat panel and passes its bound inputs on to a ChatViewModel taken from the XAML
 * DataContext. Each dependency property's change callback copies the new value into the same-named
 * model property, so the constructor must set Model before any binding fires. The class also
 * handles input: Ctrl with a digit or Tab picks a channel by position, the wheel over the text box
 * moves through channels, and the message list's auto-scroll turns on or off with the user's
 * scrolling. Messages are marked visible on the model once their element shows.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Welrenia.Avalon.Client.View.Home;
using UserControl = System.Windows.Controls.UserControl;

namespace Welrenia.Avalon.Client.View.Chat
{
    /// <summary>
    /// Interaction logic for ChatView.xaml. The home and draft views each hold one, so it is an
    /// IMultiView.
    /// </summary>
    public partial class ChatView : UserControl, IMultiView
    {
        public static readonly DependencyProperty ChatChannelsProperty = DependencyProperty.Register(
            "ChatChannels", typeof(ObservableCollection<ChatChannelItemModel>), typeof(ChatView),
            new PropertyMetadata(null, ChatChannelPropertyChangedCallback));

        public static readonly DependencyProperty ChatTextBoxProperty = DependencyProperty.Register(
            "ChatTextBox", typeof(TextBox), typeof(ChatView), new PropertyMetadata(null,
                TextBoxPropertyChangedCallback));

        public static readonly DependencyProperty SelectedChannelProperty = DependencyProperty.Register(
            "SelectedChannel", typeof(ChatChannelItemModel), typeof(ChatView), new PropertyMetadata(null,
                SelectedChannelPropertyChangedCallback));

        public static readonly DependencyProperty WhisperMessageProperty = DependencyProperty.Register(
            "WhisperMessage", typeof(string), typeof(ChatView), new PropertyMetadata(null, WhisperPropertyChangedCallback));

        public ObservableCollection<Home.ChatChannelItemModel> ChatChannels
        {
            get => (ObservableCollection<Home.ChatChannelItemModel>)GetValue(ChatChannelsProperty);
            set => SetValue(ChatChannelsProperty, value);
        }

        public TextBox ChatTextBox
        {
            get => (TextBox)GetValue(ChatTextBoxProperty);
            set => SetValue(ChatTextBoxProperty, value);
        }

        public ChatViewModel Model { get; }

        public ChatChannelItemModel SelectedChannel
        {
            get => (ChatChannelItemModel)GetValue(SelectedChannelProperty);
            set => SetValue(SelectedChannelProperty, value);
        }

        public string WhisperMessage
        {
            get => (string) GetValue(WhisperMessageProperty);
            set => SetValue(WhisperMessageProperty, value);
        }

        /// <summary>
        /// Model is read from the DataContext that InitializeComponent sets, and the view registers
        /// itself on it; if the XAML has no ChatViewModel there, Model is null and the View
        /// assignment throws.
        /// </summary>
        public ChatView()
        {
            InitializeComponent();
            Model = DataContext as ChatViewModel;
            Model.View = this;
        }

        private static void TextBoxPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var chatView = d as ChatView;
            if (chatView != null) chatView.Model.ChatTextBox = chatView.ChatTextBox;
        }

        private static void WhisperPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var chatView = d as ChatView;
            if (chatView != null) chatView.Model.WhisperMessage = chatView.WhisperMessage;
        }

        private static void SelectedChannelPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var chatView = d as ChatView;
            if (chatView != null) chatView.Model.SelectedChannel = chatView.SelectedChannel;
        }

        private static void ChatChannelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chatView = d as ChatView;
            if (chatView != null) chatView.Model.ChatChannels = chatView.ChatChannels;
        }

        /// <summary>
        /// Does nothing unless Control is held. Ctrl+N sets a 1-based position: Ctrl+3 gives
        /// virtual key 51, index 3, and after the decrement below, the third channel. Ctrl+0 gives
        /// -1 after the decrement, so ElementAtOrDefault returns null and the first channel is
        /// chosen. Any exception, such as a null ChatChannels, is swallowed.
        /// </summary>
        public static void TryHandlePreviewKeyDown(KeyEventArgs e, ChatView chatView)
        {
            try 
            {
                var modifiers = Keyboard.Modifiers;
                //        Ctrl         Ctrl + Shift        
                if (((modifiers & ModifierKeys.Control) == ModifierKeys.Control) || ((modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift)))
                {
                    var index = -1;
                    int virtualKey = KeyInterop.VirtualKeyFromKey(e.Key);
                    if (virtualKey >= 96 && virtualKey <= 105) // vk numpad0 - vk numpad9
                    {
                        index = virtualKey - 96;
                    }
                    else if (virtualKey >= 48 && virtualKey <= 57) // vk_0 - vk_9
                    {
                        index = virtualKey - 48;
                    }

                    // Tab overrides any digit. The index is built one-based: with the current
                    // channel at position 2, it becomes 3, then 4 without Left Shift or 2 with it.
                    // After the decrement this gives position 3 (next) or 1 (previous).
                    if (e.Key == Key.Tab || Keyboard.IsKeyDown(Key.Tab))
                    {
                        if (chatView.SelectedChannel != null)
                        {
                            index = chatView.ChatChannels.IndexOf(chatView.SelectedChannel) + 1;
                            if (!Keyboard.IsKeyDown(Key.LeftShift))
                            {
                                index++;
                            }
                            else
                            {
                                index--;
                            }

                            e.Handled = true;
                        }
                    }

                    if (index != -1)
                    {
                        // Converts the one-based value to a list position. Positions past either
                        // end give null and fall back to the first channel, so moving forward from
                        // the last channel wraps to the first.
                        index--;
                        var itemModel =
                            chatView.ChatChannels.ElementAtOrDefault(index) ??
                            chatView.ChatChannels.ElementAtOrDefault(0);
                        if (itemModel != null)
                        {
                            chatView.SelectedChannel = itemModel;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        /// <summary>
        /// Works as a one-way latch: it only sets the message model's IsVisible to true, once its
        /// element is actually visible, and never sets it back to false.
        /// </summary>
        private static void CheckVisibleTextItem(object sender)
        {
            if (sender is FrameworkElement frameworkElement &&
                frameworkElement.IsVisible &&
                frameworkElement.DataContext is ChatMessageItemModel context &&
                context.IsVisible == false)
            {
                context.IsVisible = true;
            }
        }

        /// <summary>
        /// Wheel up (positive Delta) moves to the previous channel and wheel down to the next.
        /// Going past either end falls back to the first channel, so wheeling up on the first
        /// channel stays there. Nothing happens while no channel is selected.
        /// </summary>
        private void ChatTextBoxOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                if (SelectedChannel != null)
                {
                    var index = ChatChannels.IndexOf(SelectedChannel);
                    if (e.Delta > 0)
                    {
                        index--;
                    }
                    else
                    {
                        index++;
                    }

                    var itemModel = ChatChannels.ElementAtOrDefault(index) ?? ChatChannels.ElementAtOrDefault(0);
                    if (itemModel != null)
                    {
                        SelectedChannel = itemModel;
                    }
                }
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        /// <summary>
        /// While auto-scroll is on, every scroll change, including growth of the content, pins the
        /// view to the bottom.
        /// </summary>
        private void ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer && Model.IsChatAutoScrolling)
            {
                scrollViewer.ScrollToBottom();
            }
        }

        private void UIElement_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Auto-scroll turns off only when the click's original source is a Rectangle; clicks
            // on other elements leave it unchanged.
            if (e.OriginalSource is Rectangle)
            {
                Model.IsChatAutoScrolling = false;
            }
        }

        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                // Distance between the bottom of the viewport and the end of the content. For
                // example, an extent of 1000, a viewport of 300 and an offset of 695 give 5.
                var num = Math.Abs(scrollViewer.ExtentHeight - scrollViewer.ViewportHeight -
                                   scrollViewer.VerticalOffset);
                // Auto-scroll is turned back on only by wheeling down (negative Delta) while less
                // than 10 units from the bottom. Any wheel-up turns it off.
                Model.IsChatAutoScrolling = e.Delta < 0 && (int) num < 10;
            }
        }

        /// <summary>
        /// Runs on Loaded and on visibility changes, so an element that is already visible when it
        /// loads is also counted.
        /// </summary>
        private void TextMessageLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            CheckVisibleTextItem(sender);
        }

        private void TextMessageVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            CheckVisibleTextItem(sender);
        }

        private void WhisperFilterUserClickEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            // Clicking an element whose data is a user passes that user and the chat text box to
            // the model's SetWhisper, with false as the last argument.
            if (sender is FrameworkElement element && element.DataContext is UserItemModel context)
            {
                Model.SetWhisper(context, ChatTextBox, false);
            }
        }
    }
}
