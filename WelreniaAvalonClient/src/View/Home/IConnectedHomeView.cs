/*
 * Contract for a home view that controls back and overview button visibility and exposes an
 * overview command.
 */
using System.Windows.Input;

namespace Welrenia.Avalon.Client.View.Home;

public interface IConnectedHomeView
{
    bool IsBackVisible { get; set; }

    bool IsOverviewButtonVisible { get; set; }

    ICommand OverviewCommand { get; }
}
