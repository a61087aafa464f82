/*
 * Bindable model for one ability slot in the arena observer view: spell id, icon index and border,
 * a crop rectangle, a position code and a disabled flag. Setters raise PropertyChanged only on a
 * real change. SpellImageTemplateSelector reads SpellIconIndex and
 * StylePositionDataTemplateSelector reads Position to choose templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Welrenia.Avalon.Client.View.Arena;

public class ObserverAbilityItemModel : INotifyPropertyChanged
{
    private Int32Rect _cropRectangle;
    private bool _disabled;
    private int _position;
    private int _spellIconBorder;
    private int _spellIconIndex;
    private int _spellId;

    public Int32Rect CropRectangle
    {
        get
        {
            return _cropRectangle;
        }
        set
        {
            // Int32Rect.Equals compares X, Y, Width and Height, so a rectangle with the same four
            // values counts as unchanged.
            if (value.Equals(_cropRectangle))
            {
                return;
            }

            _cropRectangle = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Plain auto-property: assigning it raises no PropertyChanged, so bindings on EnableTime do
    /// not update after a change.
    /// </summary>
    public DateTime EnableTime
    {
        get;
        set;
    }

    public bool IsDisabled
    {
        get
        {
            return _disabled;
        }
        set
        {
            if (value == _disabled)
            {
                return;
            }

            _disabled = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// StylePositionDataTemplateSelector maps 5, 6 and 7 to its side, front and rear templates; any
    /// other value gets its default template.
    /// </summary>
    public int Position
    {
        get
        {
            return _position;
        }
        set
        {
            if (value == _position)
            {
                return;
            }

            _position = value;
            OnPropertyChanged();
        }
    }

    public int SpellIconBorder
    {
        get
        {
            return _spellIconBorder;
        }
        set
        {
            if (value == _spellIconBorder)
            {
                return;
            }

            _spellIconBorder = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// SpellImageTemplateSelector picks a template from the hundreds band of this value, e.g. 250
    /// selects SpellTemplate2.
    /// </summary>
    public int SpellIconIndex
    {
        get
        {
            return _spellIconIndex;
        }
        set
        {
            if (value == _spellIconIndex)
            {
                return;
            }

            _spellIconIndex = value;
            OnPropertyChanged();
        }
    }

    public int SpellId
    {
        get
        {
            return _spellId;
        }
        set
        {
            if (value == _spellId)
            {
                return;
            }

            _spellId = value;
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
