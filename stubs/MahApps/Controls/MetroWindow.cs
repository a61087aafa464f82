// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.MetroWindow, with ControlzEx's
// IsNCActive): written from this client's callers.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.Controls;

/// <summary>
/// A window whose default template (Themes/Generic.xaml) lays a dim overlay and a dialog layer
/// over its content. Metro dialogs are shown in that layer.
/// </summary>
[TemplatePart(Name = OverlayBoxPart, Type = typeof(FrameworkElement))]
[TemplatePart(Name = DialogContainerPart, Type = typeof(Grid))]
public class MetroWindow : Window
{
    private const string OverlayBoxPart = "PART_OverlayBox";
    private const string DialogContainerPart = "PART_MetroDialogContainer";

    private FrameworkElement _overlayBox;
    private Grid _dialogContainer;
    private IInputElement _restoreFocus;

    static MetroWindow()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
    }

    /// <summary>
    /// True while at least one metro dialog is shown in this window.
    /// </summary>
    public bool IsAnyDialogOpen => _dialogContainer != null && _dialogContainer.Children.Count > 0;

    /// <summary>
    /// Whether the window is the active one (its non-client area is drawn active).
    /// </summary>
    public bool IsNCActive => IsActive;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _overlayBox = GetTemplateChild(OverlayBoxPart) as FrameworkElement;
        _dialogContainer = GetTemplateChild(DialogContainerPart) as Grid;
    }

    public Task ShowOverlayAsync()
    {
        SetOverlayVisible(true);
        return Task.CompletedTask;
    }

    public Task HideOverlayAsync()
    {
        SetOverlayVisible(false);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Remembers the element that gets keyboard focus back when the last dialog closes.
    /// </summary>
    public void StoreFocus(IInputElement thisElement = null)
    {
        _restoreFocus = thisElement ?? FocusManager.GetFocusedElement(this);
    }

    internal bool HostsDialog(BaseMetroDialog dialog)
    {
        return _dialogContainer != null && _dialogContainer.Children.Contains(dialog);
    }

    internal BaseMetroDialog CurrentDialog => _dialogContainer?.Children.OfType<BaseMetroDialog>().LastOrDefault();

    internal void AddDialog(BaseMetroDialog dialog)
    {
        ApplyTemplate();
        if (_dialogContainer == null)
        {
            throw new InvalidOperationException("The window's template has no " + DialogContainerPart + ".");
        }

        if (!IsAnyDialogOpen)
        {
            StoreFocus();
        }

        SetOverlayVisible(true);
        _dialogContainer.Children.Add(dialog);
    }

    internal void RemoveDialog(BaseMetroDialog dialog)
    {
        _dialogContainer?.Children.Remove(dialog);
        if (!IsAnyDialogOpen)
        {
            SetOverlayVisible(false);
            if (_restoreFocus != null)
            {
                Keyboard.Focus(_restoreFocus);
                _restoreFocus = null;
            }
        }
    }

    private void SetOverlayVisible(bool visible)
    {
        ApplyTemplate();
        if (_overlayBox != null)
        {
            _overlayBox.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
