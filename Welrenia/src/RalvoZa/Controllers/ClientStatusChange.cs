/*
 * Data shapes for pushing status changes: ClientStatusChange wraps per-user client updates,
 * ObserverArenaStatusChange wraps per-player arena state, and StatisticArenaUpdates groups counter
 * updates under one arena id. LobbyStatusUpdates mirrors a lobby's members, teams and settings by
 * reusing the lobby settings types. Many fields are nullable, which lets null stand apart from
 * zero or false. The only behavior is StatusClientUpdates.ToString.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers
{
    [Serializable]
    [DataContract]
    public class ClientStatusChange
    {
        /// <summary>
        /// Left null until assigned, unlike the arena list below, which starts empty.
        /// </summary>
        [DataMember]
        public List<StatusClientUpdates> StatusClientUpdates { get; set; }
    }
    [Serializable]
    [DataContract]
    public class ObserverArenaStatusChange
    {
        /// <summary>
        /// Starts as an empty list, so entries can be added without a null check.
        /// </summary>
        [DataMember]
        public List<StatusArenaUpdates> StatusArenaUpdates { get; set; } = new();
    }

    public class LobbyStatusUpdates 
    {
        public List<Guid> BlueMembers { get; set; }
        public List<Guid> InvitedMembers { get; set; }
        /// <summary>
        /// Lobby.Lobby resolves to the RalvoZa.Controllers.Lobby.Lobby namespace, so these are the
        /// same change-notifying settings types that a Lobby holds.
        /// </summary>
        public Lobby.Lobby.LobbyDiscordSettings LobbyDiscordSettings { get; set; }
        public Guid LobbyId { get; set; }
        public int LobbyName { get; set; }
        public Guid LobbyOwnerId { get; set; }
        public Lobby.Lobby.LobbySettings LobbySettings { get; set; }
        public List<Guid> Members { get; set; }
        public List<Guid> RedMembers { get; set; }
    }

    //Updates
    public class StatusSkill
    {
        public int DisabledDuration { get; set; }
        public int Id { get; set; }
        public bool IsAbility { get; set; }
    }

    public class StatusEffect
    {
        public int Id { get; set; }
        public bool IsAbility { get; set; }
        public bool IsImmunity { get; set; }
    }
    /// <summary>
    /// Per-user counters for one arena; each is nullable, so a missing counter stays distinct from
    /// a zero count.
    /// </summary>
    public class ArenaStatisticUpdate
    {
        public long? Abilities { get; set; }
        public long? Cc { get; set; }
        public long? Damage { get; set; }
        public long? Healed { get; set; }
        public long? Kills { get; set; }
        public long? Spells { get; set; }
        public long? Taken { get; set; }
        public Guid UserId { get; set; }
        public long? Interrupt { get; set; }
        public long? Debuffs { get; set; }
    }

    public class StatisticArenaUpdates
    {
        public Guid ArenaId { get; set; }
        public List<ArenaStatisticUpdate> Updates { get; set; } = new();
    }
    public class StatusArenaUpdates : IStatusArenaUpdates
    {
        public List<StatusSkill> Abilities { get; set; }
        /// <summary>
        /// Newtonsoft.Json skips this property when serializing and deserializing, so it never
        /// appears in that JSON.
        /// </summary>
        [JsonIgnore]
        public Guid? OverlayObserveId { get; set; }
        public List<StatusEffect> Effects { get; set; }
        /// <summary>
        /// A byte, so health values are limited to 0 through 255; null means no value was given.
        /// </summary>
        public byte? Health { get; set; }
        public byte? PetHealth { get; set; }
        public Guid UserId { get; set; }
        public int? TeamId { get; set; }
        public EOverlayPlayerStatus? PlayerStatus { get; set; }
        public string CharacterClass { get; set; }
    }
    /// <summary>
    /// Data-contract status for one user, covering connection, character, lobby, group, draft,
    /// arena and ready-check state; nullable members can be null to mean no value, while plain
    /// bools default to false.
    /// </summary>
    [Serializable]
    [DataContract]
    public class StatusClientUpdates : IApiAvalonUserStatuses, IAvalonClientStatus
    {
        [DataMember]
        public EUserConnectionStatus? ConnectionStatus { get; set; }

        [DataMember]
        public AvalonCharacter CurrentCharacter { get; set; }

        [DataMember]
        public bool IsLegacy { get; set; }

        [DataMember]
        public DateTimeOffset? LastLogin { get; set; }

        [DataMember]
        public Guid? LobbyId { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public AvalonCharacter SuggestedCharacter { get; set; }
        [DataMember]
        public Guid UserId { get; set; }

        [DataMember]
        public Guid? GroupId { get; set; }

        [DataMember]
        public bool? IsGrouped { get; set; }

        [DataMember]
        public int? GroupCount { get; set; }

        [DataMember]
        public Guid? DraftId { get; set; }

        [DataMember]
        public Guid? ArenaId { get; set; }

        [DataMember]
        public bool? InArena { get; set; }

        [DataMember]
        public bool IsReady { get; set; }

        [DataMember]
        public bool IsNotReady { get; set; }

        [DataMember]
        public bool IsReadyCheck { get; set; }

        [DataMember]
        public bool IsNotReadyCheck { get; set; }

        [DataMember]
        public bool IsLookingForGroup { get; set; }

        [DataMember]
        public bool IsSpectating { get; set; }
        [DataMember]
        public EDraftRole DraftRole { get; set; }

        [DataMember]
        public bool IsReadyLobby { get; set; }
        [DataMember]
        public bool IsAdmin { get; set; }

        /// <summary>
        /// Formats only five of the fields; interpolation turns a null LastLogin or
        /// ConnectionStatus into empty text, so an unset login prints as "LastLogin: ,".
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(LastLogin)}: {LastLogin}, {nameof(Status)}: {Status}, {nameof(UserId)}: {UserId}, {nameof(ConnectionStatus)}: {ConnectionStatus}, {nameof(IsLegacy)}: {IsLegacy}";
        }
    }
}
