using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.ItemModel;

/// <summary>
/// One character of a linked game account, as listed in LoginAccountItemModel.CharacterLogins.
/// </summary>
public class CharacterLoginItemModel : INotifyPropertyChanged
{
    private Guid _accountId;
    private GameCharacterItemModel _gameCharacter;
    private bool _isFavorite;
    private Guid _userId;

    public Guid UserId
    {
        get => _userId;
        set => SetField(ref _userId, value);
    }

    public Guid AccountId
    {
        get => _accountId;
        set => SetField(ref _accountId, value);
    }

    public GameCharacterItemModel GameCharacter
    {
        get => _gameCharacter;
        set => SetField(ref _gameCharacter, value);
    }

    /// <summary>
    /// Raises PropertyChanged, which the character view's live sorting follows.
    /// </summary>
    public bool IsFavorite
    {
        get => _isFavorite;
        set => SetField(ref _isFavorite, value);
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
