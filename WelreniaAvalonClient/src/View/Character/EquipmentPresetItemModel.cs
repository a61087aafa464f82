using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Equipment;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// A saved equipment preset in the editor's preset list, filled from the server's
/// AvalonEquipmentPreset. IsChecked marks it for deletion.
/// </summary>
public class EquipmentPresetItemModel : IAvalonEquipmentPreset, INotifyPropertyChanged
{
    private List<AvalonEquipmentItem> _equipment = new();
    private bool _isChecked;
    private string _presetName;

    public List<AvalonEquipmentItem> Equipment
    {
        get => _equipment;
        set
        {
            if (Equals(value, _equipment)) return;
            _equipment = value;
            OnPropertyChanged();
        }
    }

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            if (value == _isChecked) return;
            _isChecked = value;
            OnPropertyChanged();
            // Static, so the editor hears every preset's check change and recounts.
            PresetChecked?.Invoke(this);
        }
    }

    public string PresetName
    {
        get => _presetName;
        set
        {
            if (value == _presetName) return;
            _presetName = value;
            OnPropertyChanged();
        }
    }

    public static event Action<EquipmentPresetItemModel> PresetChecked;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
