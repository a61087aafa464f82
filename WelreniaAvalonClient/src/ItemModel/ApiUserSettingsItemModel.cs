using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalvoZa.Controllers.Game.Game;

namespace Welrenia.Avalon.Client.ItemModel;

/// <summary>
/// The user's server-side settings (the library's UserSettings), held by LoginService.
/// </summary>
public class ApiUserSettingsItemModel : IAvalonUserSettings, INotifyPropertyChanged
{
    private bool _isOnlyAcceptInviteFromFriend;

    public bool IsOnlyAcceptInviteFromFriend
    {
        get => _isOnlyAcceptInviteFromFriend;
        set => SetField(ref _isOnlyAcceptInviteFromFriend, value);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
