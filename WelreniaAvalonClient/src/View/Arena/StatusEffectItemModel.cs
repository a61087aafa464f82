/*
 * Notifying item for one status effect icon. Id and IsImmunity raise PropertyChanged only when
 * their value differs; the other properties are plain auto-properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using ComponentModel = System.ComponentModel;

namespace Welrenia.Avalon.Client.View.Arena;

public class StatusEffectItemModel : ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// CropRectangle, the spell icon fields and SpellId raise no change events, so changes made
    /// after the item is bound do not reach the view.
    /// </summary>
    public Int32Rect CropRectangle { get; set; }

    public int Id
    {
        get => id;
        set
        {
            if (value == id) return;
            id = value;
            OnPropertyChanged(nameof(Id));
        }
    }

    public bool IsImmunity
    {
        get => isImmunity;
        set
        {
            if (value == isImmunity) return;
            isImmunity = value;
            OnPropertyChanged(nameof(IsImmunity));
        }
    }

    public int SpellIconBorder { get; set; }

    public int SpellIconIndex { get; set; }

    public int SpellId { get; set; }

    public event ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    private int id;
    private bool isImmunity;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // SetField returns false and raises nothing when the new value equals the current one by
        // the default comparer.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
