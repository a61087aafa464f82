/*
 * Extends the inherited class overview row with seven highlight flags for the view to bind to.
 * Each flag setter goes through SetField, which stores the value and raises PropertyChanged only
 * when the value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View.Classes;

/// <summary>
/// One row of the class overview, filled by ConvertTo from ClassOverviewItem. The IsBest flags mark
/// the best visible value of each column.
/// </summary>
public class ClassOverviewItemModel : ClassOverviewItem, INotifyPropertyChanged
{
    /// <summary>
    /// All flags start false, so a row shows no highlight until one of its setters is called with
    /// true.
    /// </summary>
    private bool _isBestCc;
    private bool _isBestDmg;
    private bool _isBestHeal;
    private bool _isBestPick;
    private bool _isBestTaken;
    private bool _isBestWin;
    private bool _isMostMatches;

    /// <summary>
    /// The class looked up by its name. A name with no enum member gives Unknown.
    /// </summary>
    public ECharacterClass EnumClass =>
        System.Enum.TryParse(Class, true, out ECharacterClass result) ? result : ECharacterClass.Unknown;

    public bool IsBestCc
    {
        get => _isBestCc;
        set => SetField(ref _isBestCc, value);
    }

    public bool IsBestDmg
    {
        get => _isBestDmg;
        set => SetField(ref _isBestDmg, value);
    }

    public bool IsBestHeal
    {
        get => _isBestHeal;
        set => SetField(ref _isBestHeal, value);
    }

    public bool IsBestPick
    {
        get => _isBestPick;
        set => SetField(ref _isBestPick, value);
    }

    public bool IsBestTaken
    {
        get => _isBestTaken;
        set => SetField(ref _isBestTaken, value);
    }

    public bool IsBestWin
    {
        get => _isBestWin;
        set => SetField(ref _isBestWin, value);
    }

    public bool IsMostMatches
    {
        get => _isMostMatches;
        set => SetField(ref _isMostMatches, value);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// When called from SetField, the name is the calling property's, supplied through
    /// CallerMemberName.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Compares with EqualityComparer default equality. Setting IsBestWin to true twice stores the
    /// value and raises one event, then returns false the second time without notifying. The return
    /// value reports whether the field was stored.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
