/*
 * Records a key press in a hotkey box as a sound hotkey with the modifiers held at that moment,
 * and stores it in the runtime overlay settings under the left-team, right-team or both-teams slot
 * chosen by the sender's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Overlay
{
    /// <summary>
    /// Interaction logic for OverlayDropDownSettingsView.xaml
    /// </summary>
    public partial class OverlayDropDownSettingsView : UserControl
    {
        public OverlayDropDownSettingsViewModel Model { get; set; }

        public OverlayDropDownSettingsView()
        {
            InitializeComponent();
            // Captures only a DataContext present after InitializeComponent; later changes are not
            // reflected in Model.
            this.Model = this.DataContext as OverlayDropDownSettingsViewModel;
        }

        private void SoundHotkeyBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A modifier alone waits for the key that goes with it.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key is Key.LeftCtrl or Key.RightCtrl or Key.LeftShift or Key.RightShift or Key.LeftAlt or Key.RightAlt or Key.LWin or Key.RWin)
                return;

            // Marking the event handled keeps the key from reaching the box as typed input.
            e.Handled = true;
            // For example, Ctrl+F5 gives HotKey(F5, Control).
            var hotKey = new HotKey(key, Keyboard.Modifiers);
            var settings = this.Model.RuntimeSettings.RuntimeOverlaySettings;
            // Any other Tag, or a sender that is not a FrameworkElement, falls to the both-teams
            // slot.
            switch ((sender as FrameworkElement)?.Tag as string)
            {
                case "Left":
                    settings.LeftTeamSoundHotkey = hotKey;
                    break;
                case "Right":
                    settings.RightTeamSoundHotkey = hotKey;
                    break;
                default:
                    settings.BothTeamSoundHotkey = hotKey;
                    break;
            }
        }
    }
}
