// Stand-in for the Prism library (Prism.Services.Dialogs.IDialogWindow): written from this client's
// callers.
using System;
using System.ComponentModel;
using System.Windows;

namespace Prism.Services.Dialogs;

/// <summary>
/// A window that hosts a dialog; the members are the Window's own.
/// </summary>
public interface IDialogWindow
{
    object Content { get; set; }

    Window Owner { get; set; }

    object DataContext { get; set; }

    Style Style { get; set; }

    IDialogResult Result { get; set; }

    event RoutedEventHandler Loaded;

    event EventHandler Closed;

    event CancelEventHandler Closing;

    void Close();

    void Show();

    bool? ShowDialog();
}
