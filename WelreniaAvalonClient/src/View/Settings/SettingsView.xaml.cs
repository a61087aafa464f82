/*
 * Code-behind for a settings control. The constructor takes the view model that the XAML placed in
 * DataContext and hands itself back to it. Loaded calls the model's OnVisible when the control is
 * shown. Typed passwords go into the game service's default account settings. An active flag is
 * kept for Prism, and changes to it raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Communication.Annotations;
using Prism;

namespace Welrenia.Avalon.Client.View.Settings;

/// <summary>
/// Interaction logic for SettingsView.xaml
/// </summary>
public partial class SettingsView : UserControl, IActiveAware, INotifyPropertyChanged
{
    #region BINDINGS

    public SettingsViewModel Model { get; set; }

    private bool _active;
    #endregion

    public SettingsView()
    {
        this.InitializeComponent();
        // Relies on InitializeComponent having set DataContext to a SettingsViewModel; any other
        // type makes the as-cast yield null.
        Model = this.DataContext as SettingsViewModel;
        Model.View = this;
        this.IsActiveChanged += this.OnIsActiveChanged;
    }

    #region ACTIVE AWARE

    public bool IsActive
    {
        get
        {
            return _active;
        }
        set
        {
            // Returning on an unchanged value stops PropertyChanged from firing on redundant sets.
            if (value == _active) return;
            _active = value;
            this.OnPropertyChanged();
        }
    }

    public event EventHandler IsActiveChanged;

    #endregion

    #region PROPERTY CHANGED
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        // From the IsActive setter, CallerMemberName supplies "IsActive" as the property name.
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    #endregion

    private void OnIsActiveChanged(object sender, EventArgs e)
    {

    }

    #region Event Handling

    private void SettingsView_OnLoaded(object sender, RoutedEventArgs e)
    {
        // OnVisible runs only if the control is visible when Loaded fires.
        if (this.IsVisible)
            Model.OnVisible();
    }

    private void LinkAccountPasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        // A PasswordBox cannot be bound, so the typed password is copied into the account to link.
        if (sender is PasswordBox passwordBox)
            Model.GameService.GameLoginSettings.DefaultCreateAccount.Password = passwordBox.Password;
    }

    #endregion
}
