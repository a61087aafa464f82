/*
 * Code-behind for the observer overlay that lets elements be dragged by their thumbs only while
 * Left Shift is held. The blue and red thumbs write their margins into the overlay group window
 * settings as a mirrored pair. Dragging one moves the other the opposite way horizontally and the
 * same way vertically. The UI thumb moves only itself. Every drag handler swallows exceptions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Welrenia.Avalon.Client.View.Arena;

/// <summary>
///     Interaction logic for ObserverView.xaml
/// </summary>
public partial class ObserverView : UserControl
{
    public ObserverView()
    {
        InitializeComponent();
        // DataContext must already be an ObserverViewModel once InitializeComponent has run.
        // Otherwise Model is null and the next line throws inside the constructor.
        Model = DataContext as ObserverViewModel;
        Model.View = this;
    }

    public ObserverViewModel Model { get; set; }

    private void BlueThumb_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        try
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
                if (sender is Thumb thumb)
                {
                    // The new margin comes from the thumb's current Margin but is stored only in
                    // the settings object; this handler never assigns the thumb's Margin.
                    Thickness margin = thumb.Margin;

                    Model.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.BlueTeamWindowMargin =
                        new Thickness(margin.Left + e.HorizontalChange, margin.Top + e.VerticalChange,
                                      margin.Right, margin.Bottom);

                    // Mirroring example: dragging blue 10 right and 5 down adds 10 to blue's Left
                    // and 5 to its Top, while red's Left drops by 10 and its Top also grows by 5.
                    Thickness marginRed = RedThumb.Margin;

                    Model.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.RedTeamWindowMargin =
                        new Thickness(marginRed.Left - e.HorizontalChange, marginRed.Top + e.VerticalChange,
                                      marginRed.Right, marginRed.Bottom);
                }
        }
        catch (Exception)
        {
            // We can safely ignore this
        }
    }

    /// <summary>
    /// Unlike the team thumbs, this moves the thumb's own Margin directly and stores nothing in the
    /// settings.
    /// </summary>
    private void UIThumb_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        try
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
                if (sender is Thumb thumb)
                {
                    Thickness margin = thumb.Margin;
                    thumb.Margin = new Thickness(margin.Left + e.HorizontalChange, margin.Top + e.VerticalChange,
                                                 margin.Right, margin.Bottom);
                }
        }
        catch (Exception)
        {
            // We can safely ignore this
        }
    }

    /// <summary>
    /// This is the blue handler's mirror: red follows the drag and blue moves the opposite way
    /// horizontally.
    /// </summary>
    private void RedThumb_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        try
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
                if (sender is Thumb thumb)
                {
                    Thickness margin = thumb.Margin;

                    Model.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.RedTeamWindowMargin =
                        new Thickness(margin.Left + e.HorizontalChange, margin.Top + e.VerticalChange,
                                      margin.Right, margin.Bottom);

                    Thickness marginBlue = BlueThumb.Margin;

                    Model.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.BlueTeamWindowMargin =
                        new Thickness(marginBlue.Left - e.HorizontalChange, marginBlue.Top + e.VerticalChange,
                                      marginBlue.Right, marginBlue.Bottom);
                }
        }
        catch (Exception)
        {
            // We can safely ignore this
        }
    }
}
