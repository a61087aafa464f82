/*
 * Debug controls whose click handler reads the clicked element's Tag as an integer and fires the
 * matching audio trigger through the game service. Non-numeric tags do nothing, and all exceptions
 * are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.Services;

namespace Welrenia.Avalon.Client.View.Arena;

/// <summary>
///     Interaction logic for ObserverDebugView.xaml
/// </summary>
public partial class ObserverDebugView : UserControl
{
    public ObserverDebugView()
    {
        InitializeComponent();
    }

    private void TriggerHotkeyOnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            // A null Tag throws on ToString, and the empty catch below turns that into a silent
            // no-op.
            if (sender is FrameworkElement element && int.TryParse(element.Tag.ToString(), out int index))
                LoginService.Instance.GameService.TriggerAudioHotkey((EAudioTrigger)index);
        }
        catch (Exception)
        {
        }
    }
}
