using MahApps.Metro.Controls;
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.View.Account
{
    /// <summary>
    /// Interaction logic for ManagementView.xaml. Each open gets its own window, since a closed
    /// window cannot be shown again.
    /// </summary>
    public partial class ManagementView : MetroWindow, IMultiView
    {
        public ManagementView()
        {
            InitializeComponent();
            // AutoWireViewModel sets DataContext while InitializeComponent runs.
            Model = DataContext as ManagementViewModel;
        }

        public ManagementViewModel Model { get; }

        /// <summary>
        /// The user being managed; setting it loads that user into the view model.
        /// </summary>
        public UserItemModel User
        {
            get => Model.ManagementUser?.OriginalUser;
            set => Model.ManagementUser = value;
        }
    }
}
