/*
 * Holds one player's statistics row for a class overview and raises PropertyChanged so bound views
 * refresh when a value is assigned. Almost every property follows one pattern: compare the new
 * value with its backing field, return early when equal, store it, then raise PropertyChanged with
 * the property's own name supplied by CallerMemberName. ResolvedUser is computed on read by
 * matching Player against the users held by GroupService. It falls back to a placeholder user when
 * no match exists. Values arrive already computed from outside; nothing here derives averages or
 * rates from the totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View.Classes;

/// <summary>
/// Each instance is one row. The IsBest and IsMostMatches flags are set by the caller that compares
/// rows, since no logic here compares one row to another.
/// </summary>
public class DetailedPlayerStatItemModel : INotifyPropertyChanged, IPlayerClassOverviewQueryItem
{
    /// <summary>
    /// Backing fields for the notifying properties below; each is written only through its property
    /// setter so a change is never silent.
    /// </summary>
    private int _avgKills;
    private bool _isBestCc;
    private bool _isBestDmg;
    private bool _isBestHeal;
    private bool _isBestTaken;
    private bool _isBestWin;
    private bool _isLeft;
    private bool _isMostMatches;
    private bool _isMyUser;
    private double _pickRate;
    private Guid _userId;
    private long _totalGames;
    private double _winRate;
    private long _wins;
    private double _avgCcPm;
    private long _avgDmgDealt;
    private long _avgDmgDealtPm;
    private long _avgDmgTaken;
    private long _avgDmgTakenPm;
    private long _avgHealed;
    private long _avgHealedPm;
    private long _avgSpells;
    private long _avgSpellsPm;
    private long _avgStatDebuffs;
    private long _avgStatDebuffsPm;
    private long _cc;
    private long _dmgDealt;
    private long _dmgTaken;
    private long _healed;
    private long _losses;
    private string _player;
    private long _spells;
    private long _statDebuffs;
    private long _totalDuration;
    private long _avgCc;

    public int AvgKills
    {
        get => _avgKills;
        set
        {
            // The early return means assigning the current value raises no event, so bindings are
            // not refreshed needlessly.
            if (value == _avgKills) return;
            _avgKills = value;
            OnPropertyChanged();
            // CallerMemberName already supplies "AvgKills" to the call above, so this line sends a
            // second, identical notification for every change.
            OnPropertyChanged(nameof(AvgKills));
        }
    }

    public bool IsBestCc
    {
        get => _isBestCc;
        set
        {
            if (value == _isBestCc) return;
            _isBestCc = value;
            OnPropertyChanged();
        }
    }

    public bool IsBestDmg
    {
        get => _isBestDmg;
        set
        {
            if (value == _isBestDmg) return;
            _isBestDmg = value;
            OnPropertyChanged();
        }
    }

    public bool IsBestHeal
    {
        get => _isBestHeal;
        set
        {
            if (value == _isBestHeal) return;
            _isBestHeal = value;
            OnPropertyChanged();
        }
    }

    public bool IsBestTaken
    {
        get => _isBestTaken;
        set
        {
            if (value == _isBestTaken) return;
            _isBestTaken = value;
            OnPropertyChanged();
        }
    }

    public bool IsBestWin
    {
        get => _isBestWin;
        set
        {
            if (value == _isBestWin) return;
            _isBestWin = value;
            OnPropertyChanged();
        }
    }

    public bool IsLeft
    {
        get => _isLeft;
        set
        {
            if (value == _isLeft) return;
            _isLeft = value;
            OnPropertyChanged();
        }
    }

    public bool IsMostMatches
    {
        get => _isMostMatches;
        set
        {
            if (value == _isMostMatches) return;
            _isMostMatches = value;
            OnPropertyChanged();
        }
    }

    public bool IsMyUser
    {
        get => _isMyUser;
        set
        {
            if (value == _isMyUser) return;
            _isMyUser = value;
            OnPropertyChanged();
        }
    }

    public double PickRate
    {
        get => _pickRate;
        set
        {
            // double.Equals treats NaN as equal to NaN, so assigning NaN when the field already
            // holds NaN raises nothing. Plain == would report them unequal.
            if (value.Equals(_pickRate)) return;
            _pickRate = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Evaluated on every read and never cached. It raises no notification of its own, so a change
    /// to Player does not tell bindings to re-read this property.
    /// </summary>
    public UserItemModel ResolvedUser
    {
        get
        {
            // Compares ArenaNickname to Player with string ==, which is ordinal and
            // case-sensitive. If several users share the nickname, the first in the list wins. A
            // null Player matches a user whose nickname is also null.
            UserItemModel vu =
                GroupService.Instance.Users.FirstOrDefault(o => o.ArenaNickname == Player);

            if (vu is null)
            {
                // The fallback is built anew on each read with a fresh random UserId. For example,
                // two reads for an unknown player return two distinct objects whose UserIds
                // differ. It is flagged IsLegacy and uses Player as both its nickname and display
                // name.
                vu         = new UserItemModel();
                vu.ArenaNickname = Player;
                vu.Name = Player;
                vu.IsLegacy = true;
                vu.UserId  = Guid.NewGuid();
            }

            return vu;
        }
}

    public Guid UserId
    {
        get => _userId;
        set
        {
            // Guid equality compares all 128 bits, so reassigning the same id raises nothing.
            if (value.Equals(_userId)) return;
            _userId = value;
            OnPropertyChanged();
            // As with AvgKills, this repeats the notification just raised with the same name.
            OnPropertyChanged(nameof(UserId));
        }
    }

    /// <summary>
    /// Null until a view subscribes. OnPropertyChanged checks for that before invoking.
    /// </summary>
    public event PropertyChangedEventHandler ? PropertyChanged;

    public long TotalGames
    {
        get => _totalGames;
        set
        {
            if (value == _totalGames) return;
            _totalGames = value;
            OnPropertyChanged();
        }
    }

    public double WinRate
    {
        get => _winRate;
        set
        {
            if (value.Equals(_winRate)) return;
            _winRate = value;
            OnPropertyChanged();
            // Second notification with the same name, so listeners see two events per change.
            OnPropertyChanged(nameof(WinRate));
        }
    }

    public long Wins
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
    /// Plain auto-property with no notification, so a binding keeps its old value after this is
    /// reassigned.
    /// </summary>
    public long TotalDurationAfterCC { get; set; }

    public long AvgCc
    {
        get => _avgCc;
        set
        {
            if (value == _avgCc) return;
            _avgCc = value;
            OnPropertyChanged();
            // Duplicate notification for the same name as the call above.
            OnPropertyChanged(nameof(AvgCc));
        }
    }

    public double AvgCcPm
    {
        get => _avgCcPm;
        set
        {
            // Uses == on a double, unlike PickRate and WinRate. Assigning NaN over NaN therefore
            // counts as a change and raises the event each time.
            if (value == _avgCcPm) return;
            _avgCcPm = value;
            OnPropertyChanged();
        }
    }

    public long AvgDmgDealt
    {
        get => _avgDmgDealt;
        set
        {
            if (value == _avgDmgDealt) return;
            _avgDmgDealt = value;
            OnPropertyChanged();
            // Duplicate notification; subscribers receive AvgDmgDealt twice.
            OnPropertyChanged(nameof(AvgDmgDealt));
        }
    }

    public long AvgDmgDealtPm
    {
        get => _avgDmgDealtPm;
        set
        {
            if (value == _avgDmgDealtPm) return;
            _avgDmgDealtPm = value;
            OnPropertyChanged();
        }
    }

    public long AvgDmgTaken
    {
        get => _avgDmgTaken;
        set
        {
            if (value == _avgDmgTaken) return;
            _avgDmgTaken = value;
            OnPropertyChanged();
            // Duplicate notification; subscribers receive AvgDmgTaken twice.
            OnPropertyChanged(nameof(AvgDmgTaken));
        }
    }

    public long AvgDmgTakenPm
    {
        get => _avgDmgTakenPm;
        set
        {
            if (value == _avgDmgTakenPm) return;
            _avgDmgTakenPm = value;
            OnPropertyChanged();
        }
    }

    public long AvgHealed
    {
        get => _avgHealed;
        set
        {
            if (value == _avgHealed) return;
            _avgHealed = value;
            OnPropertyChanged();
        }
    }

    public long AvgHealedPm
    {
        get => _avgHealedPm;
        set
        {
            if (value == _avgHealedPm) return;
            _avgHealedPm = value;
            OnPropertyChanged();
        }
    }

    public long AvgSpells
    {
        get => _avgSpells;
        set
        {
            if (value == _avgSpells) return;
            _avgSpells = value;
            OnPropertyChanged();
        }
    }

    public long AvgSpellsPm
    {
        get => _avgSpellsPm;
        set
        {
            if (value == _avgSpellsPm) return;
            _avgSpellsPm = value;
            OnPropertyChanged();
        }
    }

    public long AvgStatDebuffs
    {
        get => _avgStatDebuffs;
        set
        {
            if (value == _avgStatDebuffs) return;
            _avgStatDebuffs = value;
            OnPropertyChanged();
        }
    }

    public long AvgStatDebuffsPm
    {
        get => _avgStatDebuffsPm;
        set
        {
            if (value == _avgStatDebuffsPm) return;
            _avgStatDebuffsPm = value;
            OnPropertyChanged();
        }
    }

    public long CC
    {
        get => _cc;
        set
        {
            if (value == _cc) return;
            _cc = value;
            OnPropertyChanged();
        }
    }

    public long DmgDealt
    {
        get => _dmgDealt;
        set
        {
            if (value == _dmgDealt) return;
            _dmgDealt = value;
            OnPropertyChanged();
        }
    }

    public long DmgTaken
    {
        get => _dmgTaken;
        set
        {
            if (value == _dmgTaken) return;
            _dmgTaken = value;
            OnPropertyChanged();
        }
    }

    public long Healed
    {
        get => _healed;
        set
        {
            if (value == _healed) return;
            _healed = value;
            OnPropertyChanged();
        }
    }

    public long Losses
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
            // String == compares contents, not references, so an equal string from another source
            // does not trigger a notification.
            if (value == _player) return;
            _player = value;
            OnPropertyChanged();
        }
    }

    public long Spells
    {
        get => _spells;
        set
        {
            if (value == _spells) return;
            _spells = value;
            OnPropertyChanged();
        }
    }

    public long StatDebuffs
    {
        get => _statDebuffs;
        set
        {
            if (value == _statDebuffs) return;
            _statDebuffs = value;
            OnPropertyChanged();
        }
    }

    public long TotalDuration
    {
        get => _totalDuration;
        set
        {
            if (value == _totalDuration) return;
            _totalDuration = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// When called with no argument from a setter, the compiler fills propertyName with that
    /// setter's property name. Being virtual, a subclass can intercept every notification here.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string ? propertyName = null)
    {
        // The null-conditional reads the delegate once, so a handler removed between the check and
        // the call cannot cause a null dereference.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Generic form of the setter pattern. It returns false and raises nothing when the values are
    /// equal. Otherwise it stores the value, notifies, and returns true so a caller can react only
    /// to real changes.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string ? propertyName = null)
    {
        // The default comparer uses IEquatable where the type provides it. For double that means
        // NaN equals NaN, matching PickRate rather than AvgCcPm.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
