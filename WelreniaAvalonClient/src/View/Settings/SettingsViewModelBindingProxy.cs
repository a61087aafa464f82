/*
 * Binding proxy typed to SettingsViewModel; all behavior comes from its base class.
 */
using System.Windows;
using Welrenia.Avalon.Client.Extensions;

namespace Welrenia.Avalon.Client.View.Settings;

public class SettingsViewModelBindingProxy : TypedBindingProxy<SettingsViewModel>
{

}
