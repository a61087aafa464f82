/*
 * Keeps a borderless WPF window laid over a hosted Windows Forms control, so WPF content can draw
 * on top of it. The constructor subscribes to the host's Loaded, Unloaded and DataContextChanged
 * events. When the host loads, AttachToWindow makes the host's window the owner and listens for
 * its moves and close. When OnLoaded has a handle, it turns the overlay into a Win32 child of the
 * host and the host into a child of the owner window. After that, size and visibility follow the
 * host through the move/size hook and the host's own events. While the overlay is attached,
 * closing it is cancelled until the owner window has closed.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.Util;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.Annotations;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Airspace;

/// <summary>
/// Interaction logic for AirspaceWindow.xaml
/// </summary>
public partial class AirspaceWindow : MetroWindow, INotifyPropertyChanged
{
    /// <summary>
    /// Index for Get/SetWindowLong that selects the extended window style.
    /// </summary>
    public const int GWL_EXSTYLE = -20;

    /// <summary>
    /// These two are the only messages WndProc acts on; every other message passes through
    /// untouched.
    /// </summary>
    private const int WM_MOVE = 0x0003;
    private const int WM_SIZE = 0x0005;

    /// <summary>
    /// The host the overlay copies its size from and is reparented into; it is set once in the
    /// constructor.
    /// </summary>
    private readonly WindowsFormsHost _background;
    /// <summary>
    /// Set after the reparenting in OnLoaded succeeds, so the style changes and SetParent calls run
    /// at most once per instance.
    /// </summary>
    private bool _hooked;
    /// <summary>
    /// Set by AttachToWindow when a new owner is taken and cleared by WindowHostClosed; while it is
    /// true, OnClosing cancels every close request.
    /// </summary>
    private bool _isAttached;
    /// <summary>
    /// Zero until OnLoaded reads the window's handle; while it is zero, MoveWin and
    /// UpdateCoordinatesForWpf do nothing.
    /// </summary>
    private IntPtr _windowHandle;
    /// <summary>
    /// The owner window, or null when the host's window is not a MetroWindow; with null, OnLoaded
    /// skips the reparenting.
    /// </summary>
    private MetroWindow _windowHost;
    private AirspaceControl _airspaceControl;
    private System.Windows.UIElement _content;

    public const int WS_EX_TRANSPARENT = 0x00000020;


    /// <summary>
    /// A null airspaceOwner leaves AirspaceControl unset; the handlers that read
    /// AirspaceControl.IsUnclickable then fall into their catch blocks.
    /// </summary>
    public AirspaceWindow(WindowsFormsHost background, AirspaceControl airspaceOwner)
    {
        if (airspaceOwner != null)
        {
            AirspaceControl = airspaceOwner;
        }

        Initialized += OnInitialized;

        InitializeComponent();
        // The host's data context is copied here and kept in step by
        // Background_DataContextChanged, so the overlay's bindings resolve against the same source
        // as the host.
        DataContext = background.DataContext;
        _background = background;
        _background.DataContextChanged += Background_DataContextChanged;
        _background.Loaded += Background_Loaded;
        _background.Unloaded += Background_Unloaded;
        Closing += OnClosing;
        Closed += OnClosed;
    }

    public AirspaceControl AirspaceControl
    {
        get => _airspaceControl;
        set
        {
            // PropertyChanged is raised only when a different instance is assigned.
            if (Equals(value, _airspaceControl)) return;
            _airspaceControl = value;
            OnPropertyChanged();
        }
    }

    [DllImport("user32.dll")]
    public static extern int GetWindowLong(IntPtr hwnd, int index);

    public System.Windows.UIElement Content
    {
        get => _content;
        // Every set clears PART_Content first, so at most one element is shown; assigning null
        // leaves the panel empty.
        set
        {
            _content = value;
            PART_Content.Children.Clear();
            if (_content != null)
                PART_Content.Children.Add(_content);
        }
    }

    /// <summary>
    /// True only while UpdateLocation runs.
    /// </summary>
    public bool IsRedrawing { get; set; }

    /// <summary>
    /// True only while UpdateSize runs.
    /// </summary>
    public bool IsUpdatingLocation { get; set; }

    [DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

    /// <summary>
    /// Matches the HwndSource hook signature. It returns IntPtr.Zero and never sets handled, so the
    /// owner still processes every message itself. A move and a resize both trigger the same
    /// size-then-location refresh.
    /// </summary>
    public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
        IntPtr lParam, ref bool handled)
    {
        switch (msg)
        {
            case WM_MOVE:
                UpdateSize();
                UpdateLocation();

                break;
            case WM_SIZE:
                UpdateSize();
                UpdateLocation();
                break;
        }

        return IntPtr.Zero;
    }

    public void UpdateLocation()
    {
        // The flag is reset in finally, so it drops back to false even when the refresh throws.
        IsRedrawing = true;
        try
        {
            // The overlay is resized only while the host is visible; any exception is written to
            // the console and then dropped.
            if (_background.IsVisible)
                UpdateCoordinatesForWpf();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        finally
        {
            IsRedrawing = false;
        }
    }

    public void UpdateSize()
    {
        IsUpdatingLocation = true;
        try
        {
            // It returns without change when there is no host, when the host is hidden, or, below,
            // when the host has no logical parent. Exceptions are swallowed.
            if (_background == null || !_background.IsVisible) return;

            if (_background.Parent != null)
                UpdateCoordinatesForWpf();
            return;
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsUpdatingLocation = false;
        }
    }

    public void AttachToWindow(Window parentWindow)
    {
        try
        {
            // Only a MetroWindow parent is taken; any other window type leaves the overlay
            // unattached.
            _windowHost = parentWindow as MetroWindow;
            if (_windowHost == null) return;

            // The work runs only when the owner changes, so repeated Loaded events from the same
            // window don't add duplicate subscriptions or hooks.
            if (Owner != _windowHost)
            {
                if (Owner != null)
                {
                    Owner.Closed -= WindowHostClosed;
                    Owner.LocationChanged -= WindowHostLocationChanged;
                }

                _isAttached = true;
                Owner = _windowHost;
                // Removing the handlers before adding them keeps exactly one subscription of each
                // on the new owner.
                Owner.Closed -= WindowHostClosed;
                Owner.LocationChanged -= WindowHostLocationChanged;

                Owner.Closed += WindowHostClosed;
                Owner.LocationChanged += WindowHostLocationChanged;

                // The message hook is added only for unclickable overlays, so only those follow
                // the owner's WM_MOVE and WM_SIZE.
                if (AirspaceControl.IsUnclickable)
                    AddWindowHook(Owner);

                try
                {
                    // If the host is hidden, the overlay's visibility and size are left as they
                    // are.
                    if (!_background.IsVisible) return;
                    _background.Visibility = Visibility.Visible;

                    // A Hidden AirspaceControl keeps the overlay hidden even when the host is
                    // shown.
                    if (AirspaceControl.Visibility != Visibility.Hidden)
                        Visibility = Visibility.Visible;

                    UpdateCoordinatesForWpf();
                }
                catch
                {
                }
            }
        }
        catch (Exception e)
        {
        }
    }

    [NotifyPropertyChangedInvocator]
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    /// <summary>
    /// Copies the host's rendered size and moves the overlay to position 0,0 inside its parent,
    /// which after OnLoaded is the host.
    /// </summary>
    public void MoveWin()
    {
        if (_windowHandle != IntPtr.Zero)
        {
            Height = _background.ActualHeight;
            Width = _background.ActualWidth;
            CommonWindowUtil.MoveWindow(_windowHandle, 0, 0, (int)Width, (int)Height, false);
        }
    }

    /// <summary>
    /// Only the WPF size is updated here; the position is not touched.
    /// </summary>
    private void UpdateCoordinatesForWpf()
    {
        if (_windowHandle != IntPtr.Zero)
        {
            Height = _background.ActualHeight;
            Width = _background.ActualWidth;
        }
    }

    public void AddWindowHook(System.Windows.UIElement parentWindow)
    {
        try
        {
            if (parentWindow != null)
            {
                // With no presentation source, or one that is not an HwndSource, no hook is added.
                // Each call that succeeds adds one more hook.
                var source = PresentationSource.FromVisual(parentWindow) as HwndSource;
                source?.AddHook(WndProc);
            }
        }
        catch (Exception ex)
        {
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnClosed(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// A close request is cancelled while the overlay is attached. After 5 seconds the close is
    /// retried on the dispatcher, and goes through if the owner has closed meanwhile and cleared
    /// _isAttached.
    /// </summary>
    private void OnClosing(object sender, CancelEventArgs e)
    {
        // When the overlay is not attached, the close goes ahead at once.
        if (!_isAttached) return;
        e.Cancel = true;
        Task.Run(async () =>
        {
            // The wait runs on a pool thread, so the UI stays responsive; _isAttached is read from
            // that thread after 5000 ms.
            await Task.Delay(5000);

            if (_isAttached) return;

            // Close is sent back to the UI thread because a WPF window must be closed on its
            // dispatcher thread. That call enters OnClosing again, and with _isAttached false it
            // is not cancelled.
            Application.Current?.Dispatcher?.InvokeAsync(async () => Close());
        });
    }

    private void OnInitialized(object? sender, EventArgs e)
    {
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Reparenting happens only when the overlay has a handle, an owner exists, and both the
        // host's and the owner's handles are non-zero. If a check fails, _hooked stays false and a
        // later call can try again.
        ControlUtil.SetRenderMode(this, RenderMode.Default);
        var _windowInteropHelper = new WindowInteropHelper(this);
        _windowHandle = _windowInteropHelper.Handle;
        if (_windowHandle != IntPtr.Zero && !_hooked)
        {
            var wndhostInteropHelper = _windowHost != null ? new WindowInteropHelper(_windowHost) : null;
            if (_windowHost != null && _background.Handle != IntPtr.Zero &&
                wndhostInteropHelper.Handle != IntPtr.Zero)
            {
                //Set parents

                //get current winSTyle
                var nCurrentStyle = GetWindowLong(_windowHandle, -16);

                //new style which sets WS_CHILD attribute (othherwise not possible to make another window a parent of a window we don't own)
                var style = nCurrentStyle | 0x40000000;
                SetWindowLong(_windowHandle, -16, style);


                var exStyle = GetWindowLong(_windowHandle, GWL_EXSTYLE);

                // WS_EX_CONTROLPARENT | WS_EX_NOPARENTNOTIFY | WS_EX_LAYERED | WS_EX_NOACTIVATE | WS_EX_TRANSPARENT
                exStyle |= 0x00010000
                           | 0x00000004
                           | 0x00080000
                           | 0x08000000
                           | WS_EX_TRANSPARENT;
                // WS_EX_TOOLWINDOW | WS_EX_APPWINDOW
                exStyle &= ~(0x00000080
                             | 0x00040000);
                // The new styles are applied before SetParent, so the window is already a child
                // and transparent when it is placed inside the host.
                SetWindowLong(_windowHandle, GWL_EXSTYLE, exStyle);
                // This builds a two-level chain: the overlay becomes a child of the host handle,
                // and the host handle becomes a child of the owner window.
                CommonWindowUtil.SetParent(_windowHandle, _background.Handle);
                CommonWindowUtil.SetParent(_background.Handle, wndhostInteropHelper.Handle);
                _hooked = true;
                // Sizes the overlay to the host once, right after it is reparented.
                MoveWin();
            }
        }
    }

    private void Background_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The comparison avoids reassigning, and re-notifying, the same context.
        if (DataContext != e.NewValue)
            DataContext = e.NewValue;
    }


    private void Background_Unloaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // The size and visibility handlers are removed while the host is unloaded;
            // Background_Loaded adds them back.
            _background.SizeChanged -= Wndhost_SizeChanged;
            _background.IsVisibleChanged -= BackgroundOnIsVisibleChanged;

            Hide();
        }
        catch (Exception ex)
        {
        }
    }

    private void Background_Loaded(object sender, RoutedEventArgs e)
    {
        var window = Window.GetWindow(_background);
        if (window != null) AttachToWindow(window);

        // Removing the handlers before adding them leaves one subscription each, however many
        // times the host loads.
        _background.SizeChanged -= Wndhost_SizeChanged;
        _background.IsVisibleChanged -= BackgroundOnIsVisibleChanged;

        _background.SizeChanged += Wndhost_SizeChanged;
        _background.IsVisibleChanged += BackgroundOnIsVisibleChanged;

        try
        {
            // The overlay is shown on load only when it is unclickable.
            if (AirspaceControl.IsUnclickable)
                Show();
        }
        catch (Exception ex)
        {
        }
    }

    private void BackgroundOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            // The overlay mirrors the new state. An OldValue of true means the host has just been
            // hidden, so the overlay becomes Hidden; false means the host was just shown, so it
            // becomes Visible.
            var visibility = (bool)e.OldValue ? Visibility.Hidden : Visibility.Visible;
            if (Visibility != visibility)
            {
                Visibility = visibility;
                UpdateLocation();
            }

            // For unclickable overlays, the size is refreshed again whether or not the visibility
            // changed.
            if (AirspaceControl.IsUnclickable)
            {
                UpdateLocation();
                UpdateSize();
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void WindowHostLocationChanged(object sender, EventArgs e)
    {
        // A move of the owner is followed only for unclickable overlays.
        if (AirspaceControl.IsUnclickable)
        {
            UpdateLocation();
            UpdateSize();
        }
    }

    private void Wndhost_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateSize();
    }

    private void WindowHostClosed(object sender, EventArgs eventArgs)
    {
        // Clearing this lets the retry started in OnClosing close the overlay.
        _isAttached = false;

        Application.Current.Dispatcher.InvokeAsync(async () => { await Task.Delay(3000); });
    }

    private void AirspaceContent_OnGotFocus(object sender, RoutedEventArgs e)
    {
    }

    private void AirspaceContent_OnLocationChanged(object? sender, EventArgs e)
    {
    }

    private void AirspaceWindow_OnClosing(object? sender, CancelEventArgs e)
    {
        // Cancels any close while the overlay is attached, without starting a retry.
        if (_isAttached) e.Cancel = true;
    }

    private void AirspaceWindow_OnActivated(object? sender, EventArgs e)
    {
    }

    private void MainWindow_OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        // Records user activity only while the owner window reports itself active through
        // IsNCActive.
        if (_windowHost != null && _windowHost.IsNCActive)
            LoginService.Instance.LastActive = DateTimeOffset.UtcNow;
    }
}
