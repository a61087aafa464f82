/*
 * Holds one player's statistics as display strings for a comparison view and tells bindings when
 * any of them changes. Each public property has its own private string field. Its setter compares
 * the incoming text with the stored text, stores it, then calls OnPropertyChanged, which gets the
 * property name from CallerMemberName and raises PropertyChanged if anyone has subscribed.
 * SetField does the same compare, store and raise steps as a generic helper. Setters share nothing
 * except the event, so properties can be set in any order, and one assignment raises exactly one
 * notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Classes;

/// <summary>
/// Text counterpart of DetailedPlayerStatItemModel, used to show two players' figures side by side.
/// Values arrive already formatted, so the setters compare text, not numbers: "1.0" replacing "1"
/// counts as a change and raises PropertyChanged.
/// </summary>
public class PlayerClassDetailCompareItemModel : INotifyPropertyChanged
{
    /// <summary>
    /// Every backing field starts as null, so a getter returns null until its property is first
    /// assigned. For example, setting AvgCc to "3" on a new instance raises a notification, because
    /// "3" differs from null.
    /// </summary>
    private string _avgCc;
    private string _avgCcPm;
    private string _avgDmgDealt;
    private string _avgDmgDealtPm;
    private string _avgDmgTaken;
    private string _avgDmgTakenPm;
    private string _avgHealed;
    private string _avgHealedPm;
    private string _avgSpells;
    private string _avgSpellsPm;
    private string _avgStatDebuffs;
    private string _avgStatDebuffsPm;
    private string _cc;
    private string _dmgDealt;
    private string _dmgTaken;
    private string _healed;
    private string _losses;
    private string _player;
    private string _spells;
    private string _statDebuffs;
    private string _totalDuration;
    private string _totalDurationAfterCC;
    private string _totalGames;
    private string _winRate;
    private string _wins;

    public string AvgCc
    {
        get => _avgCc;
        set
        {
            // String == is ordinal and case-sensitive. A null value replacing a stored null is
            // treated as unchanged and raises nothing.
            if (value == _avgCc) return;
            _avgCc = value;
            // The notification comes after the store, so a handler that reads AvgCc during the
            // event sees the new text, not the old one.
            OnPropertyChanged();
        }
    }

    public string AvgCcPm
    {
        get => _avgCcPm;
        set
        {
            if (value == _avgCcPm) return;
            _avgCcPm = value;
            OnPropertyChanged();
        }
    }

    public string AvgDmgDealt
    {
        get => _avgDmgDealt;
        set
        {
            if (value == _avgDmgDealt) return;
            _avgDmgDealt = value;
            OnPropertyChanged();
        }
    }

    public string AvgDmgDealtPm
    {
        get => _avgDmgDealtPm;
        set
        {
            if (value == _avgDmgDealtPm) return;
            _avgDmgDealtPm = value;
            OnPropertyChanged();
        }
    }

    public string AvgDmgTaken
    {
        get => _avgDmgTaken;
        set
        {
            if (value == _avgDmgTaken) return;
            _avgDmgTaken = value;
            OnPropertyChanged();
        }
    }

    public string AvgDmgTakenPm
    {
        get => _avgDmgTakenPm;
        set
        {
            if (value == _avgDmgTakenPm) return;
            _avgDmgTakenPm = value;
            OnPropertyChanged();
        }
    }

    public string AvgHealed
    {
        get => _avgHealed;
        set
        {
            if (value == _avgHealed) return;
            _avgHealed = value;
            OnPropertyChanged();
        }
    }

    public string AvgHealedPm
    {
        get => _avgHealedPm;
        set
        {
            if (value == _avgHealedPm) return;
            _avgHealedPm = value;
            OnPropertyChanged();
        }
    }

    public string AvgSpells
    {
        get => _avgSpells;
        set
        {
            if (value == _avgSpells) return;
            _avgSpells = value;
            OnPropertyChanged();
        }
    }

    public string AvgSpellsPm
    {
        get => _avgSpellsPm;
        set
        {
            if (value == _avgSpellsPm) return;
            _avgSpellsPm = value;
            OnPropertyChanged();
        }
    }

    public string AvgStatDebuffs
    {
        get => _avgStatDebuffs;
        set
        {
            if (value == _avgStatDebuffs) return;
            _avgStatDebuffs = value;
            OnPropertyChanged();
        }
    }

    public string AvgStatDebuffsPm
    {
        get => _avgStatDebuffsPm;
        set
        {
            if (value == _avgStatDebuffsPm) return;
            _avgStatDebuffsPm = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// CallerMemberName passes the property name exactly as written, so this setter raises "CC" in
    /// capitals, and a binding must use that casing to be updated.
    /// </summary>
    public string CC
    {
        get => _cc;
        set
        {
            if (value == _cc) return;
            _cc = value;
            OnPropertyChanged();
        }
    }

    public string DmgDealt
    {
        get => _dmgDealt;
        set
        {
            if (value == _dmgDealt) return;
            _dmgDealt = value;
            OnPropertyChanged();
        }
    }

    public string DmgTaken
    {
        get => _dmgTaken;
        set
        {
            if (value == _dmgTaken) return;
            _dmgTaken = value;
            OnPropertyChanged();
        }
    }

    public string Healed
    {
        get => _healed;
        set
        {
            if (value == _healed) return;
            _healed = value;
            OnPropertyChanged();
        }
    }

    public string Losses
    {
        get => _losses;
        set
        {
            if (value == _losses) return;
            _losses = value;
            OnPropertyChanged();
        }
    }

    public string Player
    {
        get => _player;
        set
        {
            // An empty string replacing a stored null counts as a change and raises, because the
            // two compare unequal.
            if (value == _player) return;
            _player = value;
            OnPropertyChanged();
        }
    }

    public string Spells
    {
        get => _spells;
        set
        {
            if (value == _spells) return;
            _spells = value;
            OnPropertyChanged();
        }
    }

    public string StatDebuffs
    {
        get => _statDebuffs;
        set
        {
            if (value == _statDebuffs) return;
            _statDebuffs = value;
            OnPropertyChanged();
        }
    }

    public string TotalDuration
    {
        get => _totalDuration;
        set
        {
            // Changing TotalDuration raises only for TotalDuration. TotalDurationAfterCC has its
            // own field and must be set on its own.
            if (value == _totalDuration) return;
            _totalDuration = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Here TotalDurationAfterCC raises PropertyChanged on change, unlike the auto-property of the
    /// same name in the numeric model.
    /// </summary>
    public string TotalDurationAfterCC
    {
        get => _totalDurationAfterCC;
        set
        {
            if (value == _totalDurationAfterCC) return;
            _totalDurationAfterCC = value;
            OnPropertyChanged();
        }
    }

    public string TotalGames
    {
        get => _totalGames;
        set
        {
            if (value == _totalGames) return;
            _totalGames = value;
            OnPropertyChanged();
        }
    }

    public string WinRate
    {
        get => _winRate;
        set
        {
            // WinRate is stored text that is never derived here. Setting Wins or Losses leaves it
            // unchanged, so the caller must supply a matching value.
            if (value == _winRate) return;
            _winRate = value;
            OnPropertyChanged();
        }
    }

    public string Wins
    {
        get => _wins;
        set
        {
            if (value == _wins) return;
            _wins = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The event is null until the first handler subscribes, which is why it is declared nullable.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// With no argument, CallerMemberName supplies the calling property's name. Nothing is raised
    /// when there are no subscribers.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // The null-conditional call reads the delegate once, so a handler that unsubscribes
        // between the check and the call cannot cause a null dereference. Each call allocates new
        // event args.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Compares with EqualityComparer&lt;T&gt;.Default, which for strings is ordinal. It stores and
    /// raises only on a difference and returns whether the field changed.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Worked case for strings: if the field holds "12" and the value is "12", this returns
        // false and raises nothing. If the value is "12.0", the method stores it, raises and
        // returns true. Two nulls count as equal.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        // Because the field is passed by ref, this assignment writes straight into the caller's
        // backing field rather than into a copy.
        field = value;
        // The name is passed on explicitly. Otherwise CallerMemberName inside OnPropertyChanged
        // would supply "SetField" instead of the property that called this helper.
        OnPropertyChanged(propertyName);
        return true;
    }
}
