// Stand-in for the Hardcodet.NotifyIcon.Wpf library (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon):
// written from this client's callers.
using System.Windows;

namespace Hardcodet.Wpf.TaskbarNotification;

/// <summary>
/// A tray icon element. The client gives it no icon source, so there is nothing to show in the
/// tray.
/// </summary>
public class TaskbarIcon : FrameworkElement
{
}
