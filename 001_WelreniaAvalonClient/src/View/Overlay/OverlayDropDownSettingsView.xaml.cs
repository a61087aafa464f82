using System.Windows.Controls;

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
    }
}
