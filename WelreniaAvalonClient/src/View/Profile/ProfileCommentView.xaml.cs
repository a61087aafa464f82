/*
 * Hosts a comment list for a user, a match or a view mode. It forwards each of its three
 * dependency properties into the ProfileCommentViewModel taken from its DataContext, and that
 * model's setters decide whether to reload. On load, a visible control in one of four modes also
 * starts a refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View.Profile
{
    /// <summary>
    /// Interaction logic for ProfileCommentView.xaml
    /// </summary>
    public partial class ProfileCommentView : UserControl, IMultiView
    {
        #region DependencyProperty
        /// <summary>
        /// Each change callback writes straight into Model, so the DataContext set up during
        /// InitializeComponent must already be a ProfileCommentViewModel before any of these values
        /// is bound.
        /// </summary>
        public static readonly DependencyProperty UserIdProperty =
            DependencyProperty.Register("UserId", typeof(Guid),
                typeof(ProfileCommentView), new PropertyMetadata(default(Guid), UserIdChanged));

        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register("ViewMode", typeof(EProfileCommentViewMode),
                typeof(ProfileCommentView),
                new PropertyMetadata(EProfileCommentViewMode.Scoreboard, ViewModeChanged));

        public static readonly DependencyProperty MatchIdProperty =
            DependencyProperty.Register("MatchId", typeof(int),
                typeof(ProfileCommentView), new PropertyMetadata(0, MatchIdChanged));


        public int MatchId
        {
            get => (int)GetValue(MatchIdProperty);
            set => SetValue(MatchIdProperty, value);
        }

        public ProfileCommentViewModel Model { get; set; }

        public Guid UserId
        {
            get => (Guid)GetValue(UserIdProperty);
            set => SetValue(UserIdProperty, value);
        }

        public EProfileCommentViewMode ViewMode
        {
            get => (EProfileCommentViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }
        #endregion

        public ProfileCommentView()
        {
            InitializeComponent();
            // Model is read once here; a DataContext assigned later is not picked up.
            Model = DataContext as ProfileCommentViewModel;
        }

        private static void UserIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ProfileCommentView v)
            {
                v.Model.UserId = v.UserId;
            }
        }

        private static void ViewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ProfileCommentView v)
            {
                v.Model.ViewMode = v.ViewMode;
            }
        }

        private static void MatchIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ProfileCommentView v)
            {
                // The view model reloads only when the new MatchId is above zero, so binding 0
                // leaves the list as it is.
                v.Model.MatchId = v.MatchId;
            }
        }
        private void ProfileCommentView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Scoreboard mode is left out here. It relies on a MatchId above zero arriving
                // through the binding to trigger the load.
                if (this.ViewMode == EProfileCommentViewMode.ScoreboardRatingDropDown ||
                    this.ViewMode == EProfileCommentViewMode.ProfileComments ||
                    this.ViewMode == EProfileCommentViewMode.ProfileLikes ||
                    this.ViewMode == EProfileCommentViewMode.PopoutBrowser)
                {
                    // Started without awaiting, so the load finishes after the Loaded handler
                    // returns.
                    this.Model.CmdRefreshCommand().ConfigureAwait(false);
                }
            }
        }
    }
}
