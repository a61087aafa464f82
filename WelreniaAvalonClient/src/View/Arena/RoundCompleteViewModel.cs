using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalvoZa.Controllers.Group;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View.Arena;

/// <summary>
/// Result of the arena round that just ended. SubscriptionService fills it from
/// GetArenaCompletedResponse; the selected match is opened in the profile history when the dialog
/// is accepted.
/// </summary>
public class RoundCompleteViewModel : INotifyPropertyChanged
{
    private GetArenaCompletedResponse _arenaResponse;
    private ArenaMatchResult _selectedResult;

    public GetArenaCompletedResponse ArenaResponse
    {
        get => _arenaResponse;
        set => SetField(ref _arenaResponse, value);
    }

    public ArenaMatchResult SelectedResult
    {
        get => _selectedResult;
        set => SetField(ref _selectedResult, value);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
