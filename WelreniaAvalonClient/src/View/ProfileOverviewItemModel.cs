/*
 * Presents one player's summary row: game, win and play-time totals set from outside, plus text
 * and ratios derived from them on each read. Setters raise PropertyChanged only when the value
 * changes. The row is linked to a known user by matching Name against ArenaNickname in
 * GroupService's user list, and IsMyUser compares that resolved user with the logged-in user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View;

public class ProfileOverviewItemModel : IPlayerOverviewItem, INotifyPropertyChanged
{
    /// <summary>
    /// Goes through ResolvedUser, so a name with no matching user compares a freshly generated id
    /// against the logged-in user's id.
    /// </summary>
    public bool IsMyUser => ResolvedUser.UserId == Services.LoginService.Instance.MyUser!.UserId;

    /// <summary>
    /// Elapsed time from LastPlayed to now in UTC, formatted by TimeUtil; a null result becomes an
    /// empty string.
    /// </summary>
    public string LastPlayedAgo =>
        TimeUtil.PeriodOfTimeOutput(DateTimeOffset.UtcNow - this.LastPlayed) ?? string.Empty;

    public string LastPlayedStr => $"{this.LastPlayed:yyyy-MM-dd}";

    public UserItemModel ResolvedUser
    {
        get
        {
            // The first user whose ArenaNickname equals Name is used. With no match a legacy
            // placeholder is built, and because it gets a new Guid on each read, two reads never
            // return the same id.
            var foundUser = Services.GroupService.Instance.Users.FirstOrDefault(o => o.ArenaNickname == this.Name);
            if (foundUser == null)
                foundUser = new UserItemModel
                {
                    ArenaNickname = this.Name,
                    Name = this.Name,
                    IsLegacy = true,
                    UserId = Guid.NewGuid() //force reload on UI
                };

            return foundUser;
        }
    }

    /// <summary>
    /// Hours are truncated total hours rather than the hour component, so 1 day 2 h 5 min 9 s
    /// prints as 26:05:09.
    /// </summary>
    public string TimePlayedStr => $"{(int) TotalPlayed.TotalHours:00}:{TotalPlayed.Minutes:00}:{TotalPlayed.Seconds:00}";

    public Guid UserId
    {
        get => _userId;
        set
        {
            if (value.Equals(_userId)) return;
            _userId = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(UserId));
        }
    }

    /// <summary>
    /// Wins as a percentage of Games; for example, 30 wins out of 50 games gives 60.
    /// </summary>
    public double WinRate => (double) Wins / Games * 100;

    public event PropertyChangedEventHandler? PropertyChanged;
    private Guid _userId;

    public long Games
    {
        get => _games;
        set
        {
            if (value == _games) return;
            _games = value;
            OnPropertyChanged();
        }
    }

    public DateTimeOffset LastPlayed
    {
        get => _lastPlayed;
        set
        {
            if (value.Equals(_lastPlayed)) return;
            _lastPlayed = value;
            OnPropertyChanged();
        }
    }

    public long MostRecentGame
    {
        get => _mostRecentGame;
        set
        {
            if (value == _mostRecentGame) return;
            _mostRecentGame = value;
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
            OnPropertyChanged(nameof(Name));
        }
    }

    public TimeSpan TotalPlayed
    {
        get => _totalPlayed;
        set
        {
            if (value == _totalPlayed) return;
            _totalPlayed = value;
            OnPropertyChanged();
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
    /// Derived rather than stored, so it follows Games and Wins but raises no notification of its
    /// own.
    /// </summary>
    public long Losses => Games - Wins;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    private long _games;

    private DateTimeOffset _lastPlayed;
    private long _mostRecentGame;

    private string _name;
    private TimeSpan _totalPlayed;
    private long _wins;
}
