/*
 * Code-behind that hosts a Windows Forms panel inside a WindowsFormsHost, hands that panel to the
 * game service, and forwards size and location changes of the view and the panel to the view
 * model. It also drives the chat. Auto-scroll stays on only while the user wheels down near the
 * bottom. Escape runs the model's escape command, and other keys refocus the chat box. In the chat
 * box, Enter, Tab, Up and Down either work the whisper list or send the message.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Shapes;
using Welrenia.Avalon.Client.Extensions;
using Welrenia.Avalon.Client.View.Home;
using log4net;
using Unity;

namespace Welrenia.Avalon.Client.View.Game;

public partial class GameView : IDisposable
{
	/// <summary>
	/// Created in the constructor and docked to fill its host. The same instance goes to the game
	/// service and into whichever WindowsFormsHost is set.
	/// </summary>
	private readonly System.Windows.Forms.Panel _panel;

	private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	private static MainControlViewModel MainControlViewModel => App.UnityContainer?.Resolve<MainControlViewModel>();

	private static MainWindowViewModel MainWindowViewModel => App.UnityContainer?.Resolve<MainWindowViewModel>();

	/// <summary>
	/// Setting this property runs HostPropertyChangedCallback, which places the panel into the new
	/// host.
	/// </summary>
	public static readonly DependencyProperty WindowsFormsHostProperty = DependencyProperty.Register(
		nameof(WindowsFormsHost), typeof(WindowsFormsHost), typeof(GameView), new PropertyMetadata(null, HostPropertyChangedCallback));

	public WindowsFormsHost WindowsFormsHost
	{
		get => (WindowsFormsHost)GetValue(WindowsFormsHostProperty);
		set => SetValue(WindowsFormsHostProperty, value);
	}

	public GameViewModel Model { get; }

	public GameView()
	{
		InitializeComponent();
		// Model is whatever DataContext holds after InitializeComponent, and the view registers
		// itself with it.
		Model = DataContext as GameViewModel;
        if (Model != null) Model.View = this;

        SizeChanged += OnSizeChanged;

		_panel = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill };
		// Location, size and visibility changes of the panel all report through the same model
		// call.
		_panel.LocationChanged += OnLocationChanged;
		_panel.SizeChanged += OnLocationChanged;
		_panel.VisibleChanged += OnLocationChanged;

		Model.GameService.GameViewPanel = _panel;
	}

    public void Dispose()
	{

	}

	private static void HostPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// A cleared host is ignored, so only a non-null host receives the panel.
		if (d is GameView view && view.WindowsFormsHost != null)
			view.WindowsFormsHost.Child = view._panel;
	}

	private void ModelOnIsActiveChanged(object sender, EventArgs e)
	{
	}

    private void OnSizeChanged(object sender, EventArgs e)
	{
		Model.OnSizeChanged();
	}

    private void OnLocationChanged(object sender, EventArgs e)
	{
		Model.OnLocationChanged();
	}

    private void ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (sender is not ScrollViewer scrollViewer)
            return;

        // While auto-scrolling is on, each scroll change, including content growth, snaps back to
        // the bottom.
        if (Model.IsChatAutoScrolling)
			scrollViewer.ScrollToBottom();
	}

	private void UIElement_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
        // Only a press whose original source is a Rectangle stops auto-scrolling.
        if (e.OriginalSource is Rectangle)
            Model.IsChatAutoScrolling = false;
	}

	private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is not ScrollViewer scrollViewer) 
            return;

        // Distance from the bottom. For example, extent 500, viewport 200 and offset 295 give 5.
        var bottomDif = Math.Abs(scrollViewer.ExtentHeight - scrollViewer.ViewportHeight - scrollViewer.VerticalOffset);

        // Auto-scroll turns on only for a downward wheel step (negative delta) within 10 units of
        // the bottom; any other wheel step turns it off. With the example above and a delta of
        // -120, it turns on.
        Model.IsChatAutoScrolling = e.Delta < 0 && (int) bottomDif < 10;
	}

	private void  GameView_OnPreviewKeyDown(object sender, KeyEventArgs e)
	{
        // Esc stuffs
        if (e.Key == Key.Escape)
		{
            // Escape is marked handled so no later handler reacts to it.
            e.Handled = true;
			Model.CmdEscapeCommand();
			return;
		}

		// Focus
        Model.FocusChatBox();
        // Other keys stay unhandled, so they keep routing after focus moves to the chat box.
        e.Handled = false;
    }

	private void OnFloatingClicked(object sender, MouseButtonEventArgs e)
	{
        e.Handled = false;
	}

    private void WhisperFilterUserClickEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
	{
        if (sender is FrameworkElement element && element.DataContext is UserItemModel user)
            Model.SetWhisper(user, ChatTextBox, false);
	}

	/// <summary>
	/// Because this is async void, exceptions from the awaited commands cannot reach a caller, so
	/// they are logged as warnings.
	/// </summary>
	private async void ChatBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
	{
		try
		{
            switch (e.Key)
			{
				case Key.Enter: 	
				case Key.Tab:
					// With the whisper list open, Enter and Tab pick the selected user. Otherwise
					// only Enter sends, and Tab is left unhandled.
					if (Model.IsWhisperListVisible)
					{
						e.Handled = true;
                        var user = Model.SelectedWhisperUser;
						Model.SetWhisper(user, ChatTextBox, false);
					}
					else if (e.Key == Key.Enter) await Model.CmdSendMessageCommand();
					break;
				// Up and Down are consumed only while the whisper list is visible. Otherwise the
				// chat box handles them as usual.
				case Key.Up:
					if (Model.IsWhisperListVisible)
					{
                        e.Handled = true;
						await Model.CmdPreviousOnlineUserCommand();
					}
					break;
				case Key.Down:
					if (Model.IsWhisperListVisible)
					{
                        e.Handled = true;
                        await Model.CmdNextSelectedUserCommand();
                    }
					break;
			}
		}
        catch (Exception ex)
        {
	        _log?.Warn(ex);
        }
    }
}
