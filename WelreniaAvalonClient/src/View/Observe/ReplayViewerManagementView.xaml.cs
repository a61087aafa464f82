/*
 * Code-behind for the replay viewer management view; it takes its view model from the XAML
 * DataContext and starts a refresh when the control loads while visible.
 */
using Welrenia.Avalon.Client.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Observe
{
    /// <summary>
    /// Interaction logic for ReplayViewerManagementView.xaml
    /// </summary>
    public partial class ReplayViewerManagementView : UserControl
    {
        public ReplayViewerManagementViewModel Model { get; set; }
        
        public ReplayViewerManagementView()
        {
            InitializeComponent();
            // Null if the DataContext set in XAML is not a ReplayViewerManagementViewModel.
            Model = DataContext as ReplayViewerManagementViewModel;
        }

        private void ReplayViewerManagementView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                // Not awaited; loading continues while the refresh runs.
                Model.RefreshCommandAsync().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Typed binding proxy for ReplayViewerManagementViewModel.
    /// </summary>
    public class ReplayViewerManagementViewModelBindingProxy : TypedBindingProxy<ReplayViewerManagementViewModel>
    {
    }
}
