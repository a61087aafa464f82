/*
 * Holds one group as ids for the group, leader, members and pending invites. On each read it
 * resolves those ids against GroupService.Instance.Users to produce user models. Setters raise
 * PropertyChanged only when a value really changes. UpdateGroupValues re-announces the derived
 * lists and keeps each user's IsInvited flag in step with this group's pending ids. The static
 * comparer treats two models as equal when their group ids match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using DOL.Controllers;
using log4net;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Client.ItemModel;

public class GroupItemModel : IAvalonGroupInformation, INotifyPropertyChanged
{
	private Guid _groupId;
	private List<Guid> _pendingIds;
	private int _groupSize;
	private Guid _leaderId;
	private List<Guid> _userIds;

	
	private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// Rebuilt on every read, with the leader first because ordering by the bool puts true ahead of
	/// false. An id with no matching user yields a null entry, and UserIds must be set before this
	/// is read.
	/// </summary>
	public IReadOnlyCollection<UserItemModel> GroupMembers =>
		UserIds
			.OrderByDescending(o => o == LeaderId)
			.Select(
				userId => GroupService.Instance.Users.FirstOrDefault(o => o.UserId == userId)
			)
			.ToList()
		;

	public bool IsDummy { get; set; }


	public UserItemModel Leader => GroupService.Instance.Users.FirstOrDefault(o => o.UserId == LeaderId);

	public ObservableCollection<UserItemModel> PendingGroupMembers
	{
		get
		{
			// Builds a new collection on every read and treats a null pending list as empty; ids
			// with no matching user become null entries.
			return new ObservableCollection<UserItemModel>(
				(_pendingIds ?? [])
				.Select(
					userId => GroupService.Instance?.Users?.FirstOrDefault(o => o.UserId == userId)
				)
				.ToList()
			);
		}
	}

	
	public int GroupSize
	{
		get => _groupSize;
		set
		{
			if (value == _groupSize) return;
			_groupSize = value;
			OnPropertyChanged();
		}
	}

	
	public Guid LeaderId
	{
		get => _leaderId;
		set
		{
			if (value.Equals(_leaderId)) return;
			_leaderId = value;
			OnPropertyChanged();
			// Leader is derived from LeaderId, so binders of Leader need their own notification.
			OnPropertyChanged(nameof(Leader));
		}
	}

	
	public List<Guid> PendingIds
	{
		get => _pendingIds;
		set
		{
			if (Equals(value, _pendingIds)) return;
			_pendingIds = value;
			OnPropertyChanged();
		}
	}

	
	public List<Guid> UserIds
	{
		get => _userIds;
		set
		{
			if (Equals(value, _userIds)) return;
			_userIds = value;
			OnPropertyChanged();
		}
	}

	
	public Guid GroupId
	{
		get => _groupId;
		set
		{
			if (value.Equals(_groupId)) return;
			_groupId = value;
			OnPropertyChanged();
		}
	}

	private static readonly IEqualityComparer<GroupItemModel> _GroupIdComparer = new GroupIdEqualityComparer();


	
	public static IEqualityComparer<GroupItemModel> GroupIdComparer
	{
		get { return _GroupIdComparer; }
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public event Action GroupDeleted;

	
	/// <summary>
	/// Forces bound views to re-read the ids and lists, refreshes each member and clears its
	/// IsInvited flag. For the current user's own group it then sets IsInvited from PendingIds. Any
	/// exception is logged as a warning rather than thrown.
	/// </summary>
	public void UpdateGroupValues()
	{
		try
		{
			OnPropertyChanged(nameof(GroupId));
			OnPropertyChanged(nameof(UserIds));
			OnPropertyChanged(nameof(PendingGroupMembers));

			foreach (var userItemModel in this.GroupMembers)
			{
				userItemModel?.UpdateFields();
				if (userItemModel != null)
				{
					userItemModel.IsInvited = false;
				}
			}
			
			// Only the current user's own group drives the invitation flags; other groups leave
			// them untouched.
			if (this.GroupId == GroupService.Instance.MyGroupId)
			{
				foreach (var pending in this.PendingIds)
				{
					var user = GroupService.Instance.Users.FirstOrDefault(o => o.UserId == pending);
					if (user != null)
					{
						user.IsInvited = true;
					}
				}
				// Clears stale flags: a user marked invited earlier but no longer in PendingIds is
				// reset to false.
				foreach (var user in GroupService.Instance.Users.Where(o=>o.IsInvited))
				{
					if (false == PendingIds.Contains(user.UserId))
					{
						user.IsInvited = false;
					}
				}
			}

			// Raised last so views re-read GroupMembers after the member fields have been updated.
			OnPropertyChanged(nameof(GroupMembers));
		}
		catch (Exception ex)
		{
			_log?.Warn(ex);
		}
	}

	
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	
	/// <summary>
	/// Generic setter helper that returns false and raises nothing when the value is unchanged
	/// under the default comparer.
	/// </summary>
	protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		if (EqualityComparer<T>.Default.Equals(field, value)) return false;
		field = value;
		OnPropertyChanged(propertyName);
		return true;
	}

	public void GroupChanged()
	{
		// GroupChanged only relays to GroupDeleted subscribers; it does no work of its own.
		GroupDeleted?.Invoke();
	}

	#region EqualityComparers

	

	/// <summary>
	/// Compares by _groupId only; if either side is null the result is false, even when both are
	/// null.
	/// </summary>
	private sealed class GroupIdEqualityComparer : IEqualityComparer<GroupItemModel>
	{
		public bool Equals(GroupItemModel x, GroupItemModel y)
		{
			return y != null && x != null && x._groupId.Equals(y._groupId);
		}

		public int GetHashCode(GroupItemModel obj)
		{
			return obj._groupId.GetHashCode();
		}
	}

	#endregion
}
