/*
 * Code-behind for the observer list; it starts the list refresh and server subscription when the
 * control becomes visible and ends the subscription when it is hidden.
 */
using Welrenia.Avalon.Client.View.Observe;
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Observe
{
    /// <summary>
    /// Interaction logic for ObserverListView.xaml
    /// </summary>
    public partial class ObserverListView : UserControl
    {
        public ObserverListViewModel Model { get; }

        public ObserverListView()
        {
            InitializeComponent();

            IsVisibleChanged += OnIsVisibleChanged;

            // Read after InitializeComponent so the DataContext set in XAML is present; if it is
            // not an ObserverListViewModel, Model is null.
            Model = DataContext as ObserverListViewModel;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // The returned task is not awaited, so the handler returns while the refresh and
                // subscription are still running.
                Model.OnVisible().ConfigureAwait(false);
                return;
            }

            Model.OnHidden();
        }
    }
}
