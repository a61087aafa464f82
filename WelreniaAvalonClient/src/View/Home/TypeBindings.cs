/*
 * Declares one concrete, non-generic subclass of TypedBindingProxy for each view or view-model
 * type used in bindings. XAML cannot name a generic type directly, so these subclasses let it
 * create proxies typed to each of these classes.
 */
using Welrenia.Avalon.Client.Extensions;
using Welrenia.Avalon.Client.View;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Flyout.Lobby;

namespace Welrenia.Avalon.Client.View.Home
{
    public class MainWindowBindingProxy : TypedBindingProxy<MainWindow>;

    public class ProfileViewModelBindingProxy : TypedBindingProxy<ProfileViewModel>;

    public class DraftViewModelBindingProxy : TypedBindingProxy<DraftViewModel>;

    public class ViewboxBindingProxy : TypedBindingProxy<System.Windows.Controls.Viewbox>;

    public class LobbyFlyoutViewModelBindingProxy : TypedBindingProxy<LobbyFlyoutViewModel>;

    public class HomeViewModelBindingProxy : TypedBindingProxy<HomeViewModel>;

    public class MainControlViewModelBindingProxy : TypedBindingProxy<MainControlViewModel>;
}
