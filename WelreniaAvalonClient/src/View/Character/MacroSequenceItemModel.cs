using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// One macro sequence of the macro view, mirroring the server's AvalonMacroSequence. Once
/// IsTrackingEnabled is set, a rename asks for the sequence to be saved.
/// </summary>
public class MacroSequenceItemModel : IMacroSequence, INotifyPropertyChanged
{
    private ObservableCollection<MacroAbilityItemModel> _abilities = new();
    private Guid? _macroId;
    private string _name;

    public ObservableCollection<MacroAbilityItemModel> Abilities
    {
        get => _abilities;
        set
        {
            if (Equals(value, _abilities)) return;
            _abilities = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Off while the item is being filled, so loading a name does not send it back.
    /// </summary>
    public bool IsTrackingEnabled { get; set; }

    public Guid? MacroId
    {
        get => _macroId;
        set
        {
            if (value == _macroId) return;
            _macroId = value;
            OnPropertyChanged();
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            if (value == _name) return;
            _name = value;
            OnPropertyChanged();
            if (IsTrackingEnabled)
                MacroSequenceSaveRequested?.Invoke(this);
        }
    }

    public static event Action<MacroSequenceItemModel> MacroSequenceSaveRequested;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
