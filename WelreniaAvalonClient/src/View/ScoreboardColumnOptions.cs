/*
 * Holds fourteen boolean display flags and announces each change through INotifyPropertyChanged so
 * bindings pick it up. Every property setter goes through SetField, which stores the value and
 * raises PropertyChanged only when the value differs, so assigning the current value again is
 * silent. The setters pass nameof explicitly, which gives the same name CallerMemberName would
 * supply.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View;

public class ScoreboardColumnOptions : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Every flag starts true except time-ago, kills and only-video, which are left uninitialized
    /// and so start false.
    /// </summary>
    private bool _isShowingRating = true;
    private bool _isShowingResult = true;
    private bool _isShowingDamageDealt = true;
    private bool _isShowingDamageTaken = true;
    private bool _isShowingHealed = true;
    private bool _isShowingSpells = true;
    private bool _isShowingTimeAgo;
    private bool _isShowingDuration = true;
    private bool _isShowingCc = true;
    private bool _isShowingKills;
    private bool _isShowingClass = true;
    private bool _isShowingTeam = true;
    private bool _isShowingMatchId = true;
    private bool _isShowingOnlyVideo;
    public bool IsShowingCc
    {
        get => _isShowingCc;
        set => SetField(ref _isShowingCc, value, nameof(IsShowingCc));
    }

    public bool IsShowingClass
    {
        get => _isShowingClass;
        set => SetField(ref _isShowingClass, value, nameof(IsShowingClass));
    }

    public bool IsShowingDamageDealt
    {
        get => _isShowingDamageDealt;
        set => SetField(ref _isShowingDamageDealt, value, nameof(IsShowingDamageDealt));
    }

    public bool IsShowingDamageTaken
    {
        get => _isShowingDamageTaken;
        set => SetField(ref _isShowingDamageTaken, value, nameof(IsShowingDamageTaken));
    }

    public bool IsShowingDuration
    {
        get => _isShowingDuration;
        set => SetField(ref _isShowingDuration, value, nameof(IsShowingDuration));
    }

    public bool IsShowingHealed
    {
        get => _isShowingHealed;
        set => SetField(ref _isShowingHealed, value, nameof(IsShowingHealed));
    }

    public bool IsShowingKills
    {
        get => _isShowingKills;
        set => SetField(ref _isShowingKills, value, nameof(IsShowingKills));
    }

    public bool IsShowingMatchId
    {
        get => _isShowingMatchId;
        set => SetField(ref _isShowingMatchId, value, nameof(IsShowingMatchId));
    }

    public bool IsShowingOnlyVideo
    {
        get => _isShowingOnlyVideo;
        set => SetField(ref _isShowingOnlyVideo, value, nameof(IsShowingOnlyVideo));
    }

    public bool IsShowingRating
    {
        get => _isShowingRating;
        set => SetField(ref _isShowingRating, value, nameof(IsShowingRating));
    }

    public bool IsShowingResult
    {
        get => _isShowingResult;
        set => SetField(ref _isShowingResult, value, nameof(IsShowingResult));
    }

    public bool IsShowingSpells
    {
        get => _isShowingSpells;
        set => SetField(ref _isShowingSpells, value, nameof(IsShowingSpells));
    }

    public bool IsShowingTeam
    {
        get => _isShowingTeam;
        set => SetField(ref _isShowingTeam, value, nameof(IsShowingTeam));
    }

    public bool IsShowingTimeAgo
    {
        get => _isShowingTimeAgo;
        set => SetField(ref _isShowingTimeAgo, value, nameof(IsShowingTimeAgo));
    }

    /// <summary>
    /// The null-conditional call makes this a no-op when nothing has subscribed; derived classes
    /// can override it to react to changes.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Compares with the default equality comparer for T, so setting true over true returns false
    /// and raises nothing; otherwise it writes through the ref and raises the event after the store
    /// so handlers read the new value, then returns true.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        this.OnPropertyChanged(propertyName);
        return true;
    }
}
