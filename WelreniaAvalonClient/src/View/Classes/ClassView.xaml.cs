/*
 * Code-behind for a WPF view of class statistics that passes user gestures to its ClassViewModel.
 * Double-clicking a row either narrows the checked class filter to one class or opens a player's
 * profile. Selection changes in the player grid track a previously selected player for a two-row
 * pick. Three sliders write a group size and two minimum match counts into the model's search
 * filter options. Each slider has its own drag flag, so a thumb drag commits one value when it
 * ends, while other value changes commit at once.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;

namespace Welrenia.Avalon.Client.View.Classes
{
    public partial class ClassView
    {
        /// <summary>
        /// View model read from DataContext at construction; most handlers use it without a null
        /// check, and only the slider handlers guard it with ?.
        /// </summary>
        public ClassViewModel Model { get; set; }

        /// <summary>
        /// Each flag is true from its slider's DragStarted to its DragCompleted; while it is set,
        /// the matching ValueChanged handler writes nothing.
        /// </summary>
        private bool _groupSizeDragStarted;
        private bool _matchSizeDragStarted;
        private bool _playerMatchSizeDragStarted;

        public ClassView()
        {
            this.InitializeComponent();

            // Must come after InitializeComponent so that any DataContext assigned by the markup
            // is already set; the model then gets a back reference to this view.
            this.Model = this.DataContext as ClassViewModel;
            this.Model.View = this;
        }

        /// <summary>
        /// Saves the classes that are checked now into PreviouslyFiltered, then checks only the
        /// items whose Class matches. For example, with A and B checked and C passed,
        /// PreviouslyFiltered becomes [A, B] and only C is left checked; if no item is C, every
        /// item ends unchecked.
        /// </summary>
        public void SetFilteredClass(EAvalonValidClassBans eAvalonValidClassBans)
        {
            // ToList takes the snapshot before the loop below changes IsChecked, so the saved list
            // reflects the state before the change.
            Model.PreviouslyFiltered = Model.FilteredClasses.Where(o => o.IsChecked).Select(o => o.Class).ToList();

            foreach (ClassCompositeItemModel classCompositeItemModel in Model.FilteredClasses)
            {
                classCompositeItemModel.IsChecked = classCompositeItemModel.Class == eAvalonValidClassBans;
            }
        }

        private void DoubleClickClassRowEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marked handled first so the double-click does not travel further through the
                // visual tree, even when no case below matches.
                e.Handled = true;
                if (sender is FrameworkElement t)
                {
                    switch (t.DataContext)
                    {
                        case ClassOverviewItemModel classOverviewItemModel:
                        {
                            // The class value is narrowed to a byte before it is converted to the
                            // ban enum.
                            EAvalonValidClassBans eAvalonValidClass = (EAvalonValidClassBans)(byte)classOverviewItemModel.EnumClass;
                            this.SetFilteredClass(eAvalonValidClass);
                            break;
                        }
                        // Rows with no resolved user fall through, and the double-click does
                        // nothing.
                        case DetailedPlayerStatItemModel detailedPlayerStatItemModel when detailedPlayerStatItemModel.ResolvedUser != null:
                        {
                            MainControlViewModel.ProfileLoadingArgs args = new MainControlViewModel.ProfileLoadingArgs();
                            // The first item of the overview source's current view, as filtered
                            // and sorted, supplies the class filter; if that view is empty, the
                            // profile loads with no class filter.
                            ClassOverviewItemModel overviewModel = Model.ClassOverviewViewSource.View.OfType<ClassOverviewItemModel>().FirstOrDefault();
                            if (overviewModel != null)
                            {
                                args.ClassFilters.Add((EAvalonValidClassBans)(int)(byte)overviewModel.EnumClass);
                            }
                            MainControlViewModel.CurrentMainControlViewModel.LoadProfile(detailedPlayerStatItemModel.ResolvedUser, args);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Refreshes the overview only when the view is visible and not in detailed mode. The
        /// returned task is not awaited, so Loaded returns before the refresh ends.
        /// </summary>
        private void ClassView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible && !Model.IsDetailedView)
            {
                Model.CmdRefreshOverviewCommand()
                    .ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Tracks the second player of a two-row selection. Nothing happens while comparing. With
        /// any count other than two selected rows, the previous player is cleared.
        /// </summary>
        private void PlayerClassDataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model.IsComparing)
            {
                return;
            }
            var addedItems = e.AddedItems.OfType<DetailedPlayerStatItemModel>().ToList();
            
            if (sender is DataGrid t)
            {
                // This count check runs only when the sender is a DataGrid.
                if (t.SelectedItems.Count != 2)
                {
                    Model.PreviousSelectedPlayer = null;

                    return;
                }
            }

            // Each newly added row that is not the current SelectedPlayer becomes
            // PreviousSelectedPlayer, so if several are added, the last one wins. For example,
            // with X selected, ctrl-clicking Y sets Y.
            foreach (DetailedPlayerStatItemModel detailedPlayerStatItemModel in addedItems)
            {
                if (Model.SelectedPlayer != detailedPlayerStatItemModel)
                {
                    Model.PreviousSelectedPlayer = detailedPlayerStatItemModel;
                }
            }

        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sender is Slider s)
                {
                    if (!s.IsVisible)
                    {
                        // only trigger value change if the slider is showing.
                        return;
                    }
                
                    // During a thumb drag the value is left for Slider_DragCompleted to commit.
                    if (!_groupSizeDragStarted)
                    {
                        if (Model?.ClassSearchFilterOptions != null)
                        {
                            // The cast truncates toward zero, so 3.7 becomes a group size of 3.
                            Model.ClassSearchFilterOptions.GroupSize = (int)e.NewValue;
                        }
                    }
                }
            }
            catch (Exception exception)
            {

            }
        }

        private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _groupSizeDragStarted = true;
        }

        /// <summary>
        /// Commits the final value once and clears the flag. Unlike ValueChanged, this does not
        /// check visibility. The flag is cleared even when Model or its options are null.
        /// </summary>
        private void Slider_DragCompleted(object sender, DragCompletedEventArgs dragCompletedEventArgs)
        {
            try
            {
                if (sender is Slider s)
                {
                    if (Model?.ClassSearchFilterOptions != null)
                    {
                        Model.ClassSearchFilterOptions.GroupSize = (int)s.Value;
                    }
                    _groupSizeDragStarted = false;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Same pattern as the group-size slider, but it sets MinimumOverviewMatchCount and is
        /// gated by _matchSizeDragStarted.
        /// </summary>
        private void MatchSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sender is Slider s)
                {
                    if (!s.IsVisible)
                    {
                        // only trigger value change if the slider is showing.
                        return;
                    }
                
                    if (!_matchSizeDragStarted)
                    {
                        if (Model?.ClassSearchFilterOptions != null)
                        {
                            Model.ClassSearchFilterOptions.MinimumOverviewMatchCount = (int)e.NewValue;
                        }
                    }
                }
            }
            catch (Exception exception)
            {

            }
        }

        private void MatchSlider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _matchSizeDragStarted = true;
        }

        /// <summary>
        /// Commits the value the thumb was released on and re-enables per-change updates for this
        /// slider.
        /// </summary>
        private void MatchSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                if (sender is Slider s)
                {
                    if (Model?.ClassSearchFilterOptions != null)
                    {
                        Model.ClassSearchFilterOptions.MinimumOverviewMatchCount = (int)s.Value;
                    }
                    _matchSizeDragStarted = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same pattern again for MinimumPlayerMatchCount, gated by _playerMatchSizeDragStarted.
        /// </summary>
        private void PlayerMatchSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sender is Slider s)
                {
                    if (!s.IsVisible)
                    {
                        // only trigger value change if the slider is showing.
                        return;
                    }
                
                    if (!_playerMatchSizeDragStarted)
                    {
                        if (Model?.ClassSearchFilterOptions != null)
                        {
                            Model.ClassSearchFilterOptions.MinimumPlayerMatchCount = (int)e.NewValue;
                        }
                    }
                }
            }
            catch (Exception exception)
            {

            }
        }

        private void PlayerMatchSlider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _playerMatchSizeDragStarted = true;
        }

        /// <summary>
        /// Ends a player-match drag by writing the truncated slider value and clearing its flag.
        /// </summary>
        private void PlayerMatchSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                if (sender is Slider s)
                {
                    if (Model?.ClassSearchFilterOptions != null)
                    {
                        Model.ClassSearchFilterOptions.MinimumPlayerMatchCount = (int)s.Value;
                    }
                    _playerMatchSizeDragStarted = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
