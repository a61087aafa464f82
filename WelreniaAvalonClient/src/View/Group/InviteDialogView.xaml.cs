/*
 * A user control that picks up its InviteDialogViewModel from the DataContext set in its XAML.
 * That view model holds a user id and raises PropertyChanged only when the id actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Group;

public partial class InviteDialogView : UserControl
{
    public InviteDialogViewModel Model { get; set; }
    public InviteDialogView()
    {
        InitializeComponent();
        // Model is read after InitializeComponent because the XAML assigns DataContext there. The
        // as cast leaves Model null if the DataContext is not an InviteDialogViewModel.
        Model = DataContext as InviteDialogViewModel;
    }
}
public class InviteDialogViewModel : INotifyPropertyChanged
{
    private Guid _userId;

    public Guid UserId
    {
        get => _userId;
        set
        {
            if (value.Equals(_userId))
            {
                return;
            }

            _userId = value;
            // No argument is passed, so CallerMemberName supplies "UserId".
            OnPropertyChanged();
        }
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
