/*
 * Defines the lobby model and the request that carries it for creation. A Lobby bundles its id,
 * integer name and owner with member, invite and red and blue team lists, plus two settings
 * objects; each list and settings object starts non-null. LobbySettings and LobbyDiscordSettings
 * raise PropertyChanged only when a setter receives a value different from the stored one, so
 * subscribers see real edits only. LobbySettings.Clone copies every field, including the event's
 * subscriber list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using RalvoZa.Controllers.Group;
using Newtonsoft.Json;

namespace RalvoZa.Controllers.Lobby.Lobby;

/// <summary>
/// The whole Lobby, settings included, travels as one data member on a GET route.
/// </summary>
[DataContract]
[ApiRoute("/lobby/CreateLobby", ERouteVerb.GET)]
public class CreateLobby : IReturn<CreateLobbyResponse>
{
    [DataMember]
    public Lobby Lobby { get; set; }
}
public class LobbySettings : INotifyPropertyChanged
{
    /// <summary>
    /// Defaults for a new lobby: two bans, two teams of two, best of five, with spectating, auto
    /// team size and coin toss on and arena settings Ranked; the rest start at false, null or the
    /// enum's zero value.
    /// </summary>
    private int _banCount = 2;
    private ELobbyGameMode _gameMode;
    private bool _isAllowSpectate = true;
    private bool _isAutoTeamSize = true;
    private bool _isCoinTossEnabled = true;
    private bool _isPassworded;
    private ELobbyVisibility _lobbyVisibility;
    private string _password;
    private int _teamCount = 2;
    private int _teamSize = 2;
    private ELobbyTournamentMode _tournamentMode = ELobbyTournamentMode.Best_Of_5;
    private bool _isOwnerInviteOnly;
    private bool _isPreventCaptainsEnabled;
    private bool _isCreateGroupDuringPicks;
    private EArenaSettings? _arenaSettings = EArenaSettings.Ranked;
    private string _discordGuildId;

    /// <summary>
    /// MemberwiseClone makes a shallow copy; every field is a value type or an immutable string, so
    /// edits to the copy's settings leave the original alone, but the PropertyChanged delegate
    /// field is copied too, so the clone starts out notifying the same subscribers.
    /// </summary>
    public LobbySettings Clone()
    {
        return this.MemberwiseClone() as LobbySettings;
    }

    public int BanCount
    {
        get => _banCount;
        set
        {
            // An equal value returns early without raising PropertyChanged, and every setter in
            // both settings classes follows this pattern; for example, setting BanCount to 2 on a
            // fresh object raises nothing, while setting it to 3 raises one event named BanCount.
            if (value == _banCount) return;
            _banCount = value;
            OnPropertyChanged();
        }
    }

    public ELobbyGameMode GameMode
    {
        get => _gameMode;
        set
        {
            if (value == _gameMode) return;
            _gameMode = value;
            OnPropertyChanged();
        }
    }

    public bool IsAllowSpectate
    {
        get => _isAllowSpectate;
        set
        {
            if (value == _isAllowSpectate) return;
            _isAllowSpectate = value;
            OnPropertyChanged();
        }
    }

    public bool IsAutoTeamSize
    {
        get => _isAutoTeamSize;
        set
        {
            if (value == _isAutoTeamSize) return;
            _isAutoTeamSize = value;
            OnPropertyChanged();
        }
    }

    public bool IsCoinTossEnabled
    {
        get => _isCoinTossEnabled;
        set
        {
            if (value == _isCoinTossEnabled) return;
            _isCoinTossEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsPassworded
    {
        get => _isPassworded;
        set
        {
            if (value == _isPassworded) return;
            _isPassworded = value;
            OnPropertyChanged();
        }
    }

    public ELobbyVisibility LobbyVisibility
    {
        get => _lobbyVisibility;
        set
        {
            if (value == _lobbyVisibility) return;
            _lobbyVisibility = value;
            OnPropertyChanged();
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            // String == compares by value, so assigning an equal but distinct string raises no
            // event, and null onto null also returns early.
            if (value == _password) return;
            _password = value;
            OnPropertyChanged();
        }
    }

    public int TeamCount
    {
        get => _teamCount;
        set
        {
            if (value == _teamCount) return;
            _teamCount = value;
            OnPropertyChanged();
        }
    }

    public int TeamSize
    {
        get => _teamSize;
        set
        {
            if (value == _teamSize) return;
            _teamSize = value;
            OnPropertyChanged();
        }
    }

    public ELobbyTournamentMode TournamentMode
    {
        get => _tournamentMode;
        set
        {
            if (value == _tournamentMode) return;
            _tournamentMode = value;
            OnPropertyChanged();
        }
    }

    public bool IsOwnerInviteOnly
    {
        get => _isOwnerInviteOnly;
        set
        {
            if (value == _isOwnerInviteOnly) return;
            _isOwnerInviteOnly = value;
            OnPropertyChanged();
        }
    }

    public bool IsCreateGroupDuringPicks
    {
        get => _isCreateGroupDuringPicks;
        set
        {
            if (value == _isCreateGroupDuringPicks) return;
            _isCreateGroupDuringPicks = value;
            OnPropertyChanged();
        }
    }

    public bool IsPreventCaptainsEnabled
    {
        get => _isPreventCaptainsEnabled;
        set
        {
            if (value == _isPreventCaptainsEnabled) return;
            _isPreventCaptainsEnabled = value;
            OnPropertyChanged();
        }
    }

    public EArenaSettings? ArenaSettings
    {
        get => _arenaSettings;
        set
        {
            // Lifted nullable equality: null equals null and Ranked equals Ranked, so only a real
            // change, including one to or from null, raises an event.
            if (value == _arenaSettings) return;
            _arenaSettings = value;
            OnPropertyChanged();
        }
    }

    public string DiscordGuildId
    {
        get => _discordGuildId;
        set
        {
            if (value == _discordGuildId) return;
            _discordGuildId = value;
            OnPropertyChanged();
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so each setter's bare
    /// OnPropertyChanged() call reports its own property; with no subscribers the null-conditional
    /// call does nothing.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Generic form of the setter pattern: EqualityComparer&lt;T&gt;.Default compares the values,
    /// and the method returns true only when it stored a new value and raised the event.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}


/// <summary>
/// Marked both Serializable and DataContract; the two settings objects and all four id lists start
/// non-null, so a newly constructed lobby has empty membership and default settings.
/// </summary>
[Serializable]
[DataContract]
public class Lobby : ILobby
{
    [DataMember]
    public Guid LobbyId { get; set; }
    [DataMember]
    public int LobbyName { get; set; }
    [DataMember]
    public Guid LobbyOwnerId { get; set; }
    [DataMember]
    public LobbyDiscordSettings LobbyDiscordSettings { get; set; } = new LobbyDiscordSettings();
    [DataMember]
    public LobbySettings LobbySettings { get; set; } = new LobbySettings();
    [DataMember]
    public List<Guid> Members { get; set; } = new List<Guid>();
    [DataMember]
    public List<Guid> InvitedMembers { get; set; } = new List<Guid>();
    [DataMember]
    public List<Guid> BlueMembers { get; set; } = new List<Guid>();
    [DataMember]
    public List<Guid> RedMembers { get; set; } = new List<Guid>();
}

/// <summary>
/// Two Discord-related flags, both false by default, with the same notify-on-change setters as
/// LobbySettings.
/// </summary>
public class LobbyDiscordSettings : INotifyPropertyChanged
{
    private bool _isDiscordEnabled;
    private bool _isLockingChannels;

    public bool IsDiscordEnabled
    {
        get => _isDiscordEnabled;
        set
        {
            if (value == _isDiscordEnabled) return;
            _isDiscordEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsLockingChannels
    {
        get => _isLockingChannels;
        set
        {
            if (value == _isLockingChannels) return;
            _isLockingChannels = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Same helper as in LobbySettings, with the same return rule.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
