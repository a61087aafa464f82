/*
 * Serializable user record that GetUserResponse, GetUsersResponse and GetLegacyUserResponse carry.
 * It implements four user interfaces at once, so the same object can be passed wherever any of
 * them is expected. Every property is marked DataMember, so each one is written when the object is
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;

[DataContract]
public class AvalonApiUser : IAvalonUser, IAvalonUserEditable, IApiAvalonUser, IApiAvalonUserStatuses
{
  [DataMember]
  public Guid UserId { get; set; }

  [DataMember]
  public string ArenaNickname { get; set; }

  [DataMember]
  public string Username { get; set; }

  /// <summary>
  /// Friends and ignored users are held as lists of Guids, not as embedded user records.
  /// </summary>
  [DataMember]
  public List<Guid> FriendUsers { get; set; }

  [DataMember]
  public List<Guid> IgnoredUsers { get; set; }

  [DataMember]
  public bool IsLegacy { get; set; }

  [DataMember]
  public string LegacyAccountName { get; set; }

  [DataMember]
  public Guid LobbyId { get; set; }

  [DataMember]
  public EUserConnectionStatus UserConnectionStatus { get; set; }

  [DataMember]
  public bool IsAdmin { get; set; }

  /// <summary>
  /// From here down, the arena, draft and group fields are nullable. Null marks a value that is not
  /// set, as distinct from false, zero or a real Guid.
  /// </summary>
  [DataMember]
  public bool? InArena { get; set; }

  [DataMember]
  public Guid? ArenaId { get; set; }

  [DataMember]
  public Guid? DraftId { get; set; }

  [DataMember]
  public Guid? GroupId { get; set; }

  [DataMember]
  public bool? IsGrouped { get; set; }

  [DataMember]
  public int? GroupCount { get; set; }

  [DataMember]
  public bool IsReady { get; set; }

  [DataMember]
  public AvalonCharacter CurrentCharacter { get; set; }

  [DataMember]
  public AvalonCharacter SuggestedCharacter { get; set; }

  [DataMember]
  public DateTimeOffset LastLogin { get; set; }

  [DataMember]
  public long AccentColor { get; set; }

  [DataMember]
  public string Description { get; set; }

  [DataMember]
  public string Name { get; set; }

  [DataMember]
  public string ProfileImage { get; set; }

  [DataMember]
  public string Status { get; set; }
}
