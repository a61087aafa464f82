/*
 * WPF code-behind for a floating equipment-editing panel that the user drags inside a host Grid.
 * The constructor takes the view model from DataContext and links it back to this view. On Loaded,
 * the host Grid is read from Tag, the panel's saved position is restored from runtime settings,
 * and later Grid resizes re-clamp the panel. Thumb drags move the panel by changing its margins,
 * clamped to the Grid, and every move saves the position back as percentages. The other handlers
 * drag color items onto equipment items, apply search results and presets, and forward mouse-wheel
 * scrolling to whichever equipment list is visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welrenia.Avalon.Client.Config;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Welrenia.Avalon.Client.View.Character
{
    public partial class EditEquipmentView : UserControl, IDisposable
    {
        private Grid _grid;
        /// <summary>
        /// Makes Model.OnVisibleLoaded run once, the first time the view becomes visible.
        /// </summary>
        private bool _isLoadedVisible = false;

        /// <summary>
        /// The border that the drag thumb moves is stored in the thumb's Tag.
        /// </summary>
        public Border DragBarThumbBorder => DragBarThumb.Tag as Border;
        public EditEquipmentViewModel Model { get; }

        public EditEquipmentView()
        {
            InitializeComponent();
            IsVisibleChanged += OnIsVisibleChanged;
            Loaded += OnLoaded;
            // The XAML must set DataContext to an EditEquipmentViewModel, because Model.View is
            // assigned on the next line without a null check.
            Model = DataContext as EditEquipmentViewModel;
            Model.View = this;
        }
        
        public void Dispose()
        {
            Model?.Dispose();
        }

        /// <summary>
        /// When delta is true the changes are added to the current margin; when false they replace
        /// Left and Top outright. The result is then clamped to the Grid and saved. Any exception,
        /// such as _grid still being null, leaves the margin unchanged.
        /// </summary>
        private void UpdateBorder(Border border, double eHorizontalChange, double eVerticalChange, bool delta = true)
        {
            try
            {
                var margin = border.Margin;

                if (delta)
                {
                    margin.Left += eHorizontalChange;
                    margin.Top += eVerticalChange;
                }
                else
                {
                    margin.Left = eHorizontalChange;
                    margin.Top = eVerticalChange;
                }

                var gw = _grid.ActualWidth;
                // Example: a Grid of 800x600 and a border of 200x100 give gh = 500 and gw2 = 600,
                // so Top stays in [-500, 465] and Left in [-600, 600].
                var gh = _grid.ActualHeight - border.ActualHeight;
                var gw2 = gw - border.ActualWidth;
                
                // The upper limit on Top is 35 less than the lower limit is wide, which keeps a
                // strip of that size at the bottom.
                margin.Top = Math.Max(-gh, Math.Min(gh - 35, margin.Top));
                margin.Left = Math.Max(-gw2, Math.Min(gw2, margin.Left));

                // Assign new margins
                border.Margin = margin;
                UpdateSavedLocation(border);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Stores the absolute margins as percentages of the Grid size, capped at 100. For example,
        /// Left -200 on an 800-wide Grid is saved as 25. The sign is dropped, and OnLoaded negates
        /// the values when it restores them.
        /// </summary>
        private void UpdateSavedLocation(Border border)
        {
            if (_grid is not null)
            {
                var ourValX = Math.Min(100, Math.Abs(border.Margin.Left) / _grid.ActualWidth * 100); //0-100
                var ourValY = Math.Min(100, Math.Abs(border.Margin.Top) / _grid.ActualHeight * 100); //0-100
                if (ConfigManager.Instance.RuntimeSettings is not null)
                    ConfigManager.Instance.RuntimeSettings.EditEquipmentLocation = new System.Windows.Point(ourValX, ourValY);
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible && !_isLoadedVisible)
            {
                _isLoadedVisible = true;
                Model.OnVisibleLoaded();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_grid is null)
            {
                var grid = this.Tag as Grid;
                if (grid is not null && _grid is null)
                {
                    // The stored point holds percentages. X = 25 on an 800-wide Grid gives
                    // startLeft = 200, which is applied below as a margin of -200.
                    var ourVal = ConfigManager.Instance.RuntimeSettings.EditEquipmentLocation;
                    _grid = grid;
                    var startLeft = _grid.ActualWidth * (ourVal.X * .01);
                    var startTop = _grid.ActualHeight * (ourVal.Y * .01);
                    var border = DragBarThumbBorder;
                    // Uses absolute mode with negated offsets, the reverse of the percentage
                    // conversion in UpdateSavedLocation.
                    UpdateBorder(border, -startLeft, -startTop, false);
                    // Subscribing only after _grid is set lets UpdateBorder use the Grid's size
                    // when a resize happens.
                    grid.SizeChanged += FrameworkElement_OnSizeChanged;
                }
            }
        }

        /// <summary>
        /// Adds each drag step's deltas to the margins of the border held in the thumb's Tag.
        /// </summary>
        void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = sender as Thumb;
            if (thumb is not null)
            {
                var border = thumb.Tag as Border;
                if (border is not null)
                {
                    var verticalOffset = e.VerticalChange;
                    var horizontalOffset = e.HorizontalChange;
                    UpdateBorder(border, horizontalOffset, verticalOffset);
                }
            }
        }

        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as Grid;
            if (grid is not null)
            {
                // Treats the Grid's first child as the moving border. Zero deltas only re-clamp
                // the border to the new size and save its position.
                var border = grid.Children[0] as Border;
                if (border is not null)
                {
                    UpdateBorder(border, 0, 0);
                }
            }
        }

        /// <summary>
        /// A color item dropped on an equipment element takes that element's equipment item, sets
        /// its Color to the dropped ColorId and makes it the selected item.
        /// </summary>
        private void UIElement_OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data is DataObject data)
                {
                    var eqColorModel =
                        data.GetData(typeof(EquipmentColorItemModel)) as EquipmentColorItemModel;
                    if (eqColorModel is not null)
                    {
                        var textBlock = sender as FrameworkElement;
                        if (textBlock is not null)
                        {
                            var dataContext = textBlock.DataContext as EquipmentItemModel;
                            if (dataContext is not null)
                            {
                                dataContext.Color = eqColorModel.ColorId;
                                Model.SelectedEquipmentItem = dataContext;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Starts a drag only while the left button is held. It uses the clicked element's color
        /// item, or the currently selected color if the element has none.
        /// </summary>
        private void SplitButton_OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
            var iconCtrl = sender as FrameworkElement;

            if (iconCtrl is not null && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                var itemModel = iconCtrl.DataContext as EquipmentColorItemModel ?? Model.SelectedEquipmentColor;
                if (itemModel is not null)
                {
                    DragDrop.DoDragDrop(iconCtrl, itemModel, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// A double-clicked search result sets the selected equipment's model only if that
        /// equipment's categories include the result's category.
        /// </summary>
        private void DoubleClickSearchItem_OnHandler(object sender, MouseButtonEventArgs e)
        {
            var FE = sender as FrameworkElement;
            if (FE is not null)
            {
                var dbItem = FE.DataContext as ConvertedDbItem;
                if (dbItem is not null)
                {
                    if (Model.SelectedEquipmentItem is not null &&
                        Model.SelectedEquipmentItem.Categories.Contains(dbItem.Category))
                        Model.SelectedEquipmentItem.Model = dbItem.ModelId;
                }
            }
        }

        private void MouseMoveSearchItem_OnHandler(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Passes the double-clicked list item's DataContext to the view model, which loads it as a
        /// preset.
        /// </summary>
        private async void DoubleClickPresetListItemEventSetter_OnHandler(object sender, MouseButtonEventArgs e)
        {
            var ctrl = sender as ListBoxItem;
            if (ctrl is not null)
            {
                await Model.CmdLoadSelectedPresetCommand(ctrl.DataContext);
            }
        }

        /// <summary>
        /// One Loaded handler serves both the DataGrid and the ListView, registering whichever one
        /// raised it so the wheel handler can find it.
        /// </summary>
        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var dgrid = sender as DataGrid;
            if (dgrid is not null)
            {
                Model.EquipmentGridView = dgrid;
            }
            else
            {
                var listview = sender as ListView;
                if (listview is not null)
                {
                    Model.EquipmentListView = listview;
                }
            }
        }

        /// <summary>
        /// Always marks the wheel event handled, then re-raises a copy on the ScrollViewer of the
        /// visible DataGrid, or else of the visible ListView. If neither is visible, the wheel
        /// input is swallowed.
        /// </summary>
        private void EditEquipmentView_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            // A fresh event is needed because the original is now handled. Its Source is set to
            // the target ScrollViewer before it is raised.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;

            if (Model.EquipmentGridView is not null && Model.EquipmentGridView.IsVisible)
            {
                var scrollViewer = MahApps.Metro.Controls.TreeHelper.FindChild<ScrollViewer>(Model.EquipmentGridView, null);
                if (scrollViewer != null)
                {
                    eventArg.Source = scrollViewer;
                    scrollViewer.RaiseEvent(eventArg);
                }
            }
            else if (Model.EquipmentListView is not null && Model.EquipmentListView.IsVisible)
            {
                var scrollViewer = MahApps.Metro.Controls.TreeHelper.FindChild<ScrollViewer>(Model.EquipmentListView, null);
                if (scrollViewer != null)
                {
                    eventArg.Source = scrollViewer;
                    scrollViewer.RaiseEvent(eventArg);
                }
            }
        }
    }
}
