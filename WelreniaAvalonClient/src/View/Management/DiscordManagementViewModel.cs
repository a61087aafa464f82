/*
 * Keeps a list of Discord voice channels and the users in them for a management screen, fetched
 * through an authenticated HttpClient from LoginService. A channel refresh clears and rebuilds
 * Channels, then fetches users and files each one under the channel item with the matching Id.
 * Moving users first updates the local lists, then sends one move request per user, waits a second
 * and refreshes everything from the server. IsRefreshing blocks overlapping channel refreshes.
 * Channels is shown through ChannelCollectionViewSource, sorted by Position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using MahApps.Metro.IconPacks;
using Prism.Commands;
using ServiceStack;

namespace Welrenia.Avalon.Client.View.Management;

public class DiscordManagementViewModel : INotifyPropertyChanged
{
	private readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	private ObservableCollection<AvalonDiscordUser> _users = new ObservableCollection<AvalonDiscordUser>();

	private DelegateCommand _RefreshUsersCommand;

	private CollectionViewSource channelCollectionViewSource = new CollectionViewSource();

	public event PropertyChangedEventHandler PropertyChanged;

	public CollectionViewSource ChannelCollectionViewSource
	{
		get
		{
			return channelCollectionViewSource;
		}
		set
		{
			if (object.Equals(value, channelCollectionViewSource))
			{
				return;
			}
			channelCollectionViewSource = value;
			OnPropertyChanged("ChannelCollectionViewSource");
		}
	}

	private string channelFilterText;

	public string ChannelFilterText
	{
		get
		{
			return channelFilterText;
		}
		set
		{
			if (!(value == channelFilterText))
			{
				channelFilterText = value;
				OnPropertyChanged("ChannelFilterText");
				ControlUtil.RefreshView(ChannelCollectionViewSource, "ChannelFilterText");
			}
		}
	}

	private ObservableCollection<AvalonDiscordChannelItemModel> channels = new ObservableCollection<AvalonDiscordChannelItemModel>();

	public ObservableCollection<AvalonDiscordChannelItemModel> Channels
	{
		get
		{
			return channels;
		}
		set
		{
			if (object.Equals(value, channels))
			{
				return;
			}
			channels = value;
			OnPropertyChanged("Channels");
		}
	}

	private bool isRefreshing;

	public bool IsRefreshing
	{
		get
		{
			return isRefreshing;
		}
		set
		{
			if (!(value == isRefreshing))
			{
				isRefreshing = value;
				OnPropertyChanged("IsRefreshing");
			}
		}
	}

	public LoginService LoginService { get; }

	private DelegateCommand moveInGameUsersToLobbyCommand;

	/// <summary>
	/// The command is created on first access and cached. Its async lambda runs as a
	/// fire-and-forget Action, so Execute returns before the move finishes.
	/// </summary>
	public DelegateCommand MoveInGameUsersToLobbyCommand
	{
		get
		{
			if (moveInGameUsersToLobbyCommand != null)
			{
				return moveInGameUsersToLobbyCommand;
			}
			return moveInGameUsersToLobbyCommand = new DelegateCommand(async delegate
			{
				await CmdMoveInGameUsersToLobbyCommand();
			});
		}
	}

	private DelegateCommand moveUserToChannelCommand;

	public DelegateCommand MoveUserToChannelCommand
	{
		get
		{
			if (moveUserToChannelCommand != null)
			{
				return moveUserToChannelCommand;
			}
			return moveUserToChannelCommand = new DelegateCommand(async delegate
			{
				await CmdMoveUserToChannelCommand();
			});
		}
	}

	private DelegateCommand refreshChannelsCommand;

	public DelegateCommand RefreshChannelsCommand
	{
		get
		{
			if (refreshChannelsCommand != null)
			{
				return refreshChannelsCommand;
			}
			return refreshChannelsCommand = new DelegateCommand(async delegate
			{
				await CmdRefreshChannelsCommand();
			});
		}
	}

	private AvalonDiscordChannel selectedChannel;

	public AvalonDiscordChannel SelectedChannel
	{
		get
		{
			return selectedChannel;
		}
		set
		{
			if (!object.Equals(value, selectedChannel))
			{
				selectedChannel = value;
				OnPropertyChanged("SelectedChannel");
			}
		}
	}

	private AvalonDiscordUserItemModel selectedUser;

	public AvalonDiscordUserItemModel SelectedUser
	{
		get
		{
			return selectedUser;
		}
		set
		{
			if (object.Equals(value, selectedUser))
			{
				return;
			}
			selectedUser = value;
			// Selecting a non-null user clears IsSelected on every other selected user whose voice
			// channel Id differs from the new user's. For example, if A and B are selected in
			// channel 5 and C in channel 7 is chosen, A and B are deselected. This keeps the
			// selection within one channel, which MoveUsers depends on when it finds the previous
			// channel from the first user only.
			if (value != null)
			{
				foreach (AvalonDiscordUserItemModel item in (from o in Channels.SelectMany((AvalonDiscordChannelItemModel o) => o.Users)
					where o.IsSelected
					select o).ToList())
				{
					if (item != null && item.VoiceChannel != null)
					{
						AvalonDiscordChannel voiceChannel = value.VoiceChannel;
						if (voiceChannel != null && voiceChannel.Id != item.VoiceChannel.Id)
						{
							item.IsSelected = false;
						}
					}
				}
			}
			OnPropertyChanged("SelectedUser");
		}
	}

	private CollectionViewSource userCollectionViewSource = new CollectionViewSource();

	public CollectionViewSource UserCollectionViewSource
	{
		get
		{
			return userCollectionViewSource;
		}
		set
		{
			if (object.Equals(value, userCollectionViewSource))
			{
				return;
			}
			userCollectionViewSource = value;
			OnPropertyChanged("UserCollectionViewSource");
		}
	}

	private string userFilterText;

	public string UserFilterText
	{
		get
		{
			return userFilterText;
		}
		set
		{
			if (!(value == userFilterText))
			{
				userFilterText = value;
				OnPropertyChanged("UserFilterText");
				ControlUtil.RefreshView(UserCollectionViewSource, "UserFilterText");
			}
		}
	}

	public DiscordManagementViewModel(LoginService loginService)
	{
		LoginService = loginService;
		// Source is bound to the collection instance present now. Assigning a different collection
		// to Channels later does not rebind it.
		ChannelCollectionViewSource.Source = Channels;
		ChannelCollectionViewSource.SortDescriptions.Add(new SortDescription("Position", ListSortDirection.Ascending));
		ChannelCollectionViewSource.Filter += ChannelCollectionViewSourceOnFilter;
	}

	public async Task CmdRefreshUsersCommand()
	{
		try
		{
			// Dispatcher.Invoke returns the async lambda's Task, so the await covers the whole
			// request. Its continuation resumes on the UI thread, where the channel Users
			// collections are changed.
			await Application.Current.Dispatcher.Invoke(async delegate
			{
				HttpClient cl = LoginService.GetDefaultAuthClient();
				try
				{
					GetDiscordVoiceUsersResponse getDiscordVoiceUsersResponse = await cl.Request(new GetDiscordVoiceUsers());
					List<AvalonDiscordUser> users = getDiscordVoiceUsersResponse?.Users;
					if (getDiscordVoiceUsersResponse != null && users != null)
					{
						foreach (AvalonDiscordUser discordUser in users)
						{
							discordUser.AvatarUrl = $"https://cdn.discordapp.com/avatars/{discordUser.Id}/{discordUser.DisplayAvatarId}.png?size=60";
							// A user whose channel Id matches no item, or who has no voice
							// channel, is dropped. Users are appended without clearing, so this
							// method relies on running after Channels is rebuilt with fresh items,
							// as CmdRefreshChannelsCommand does.
							AvalonDiscordChannelItemModel voiceChannel = Channels.FirstOrDefault((AvalonDiscordChannelItemModel o) => o.Id == discordUser.VoiceChannel?.Id);
							if (voiceChannel != null)
							{
								voiceChannel.Users.Add(discordUser.ConvertTo<AvalonDiscordUserItemModel>());
							}
						}
					}
				}
				finally
				{
					cl?.Dispose();
				}
			});
		}
		catch (Exception obj)
		{
			// Any failure is logged as a warning and swallowed, leaving whatever users were
			// already added.
			_log?.Warn(obj);
		}
	}

	public async Task CmdRefreshChannelsCommand()
	{
		// A second call made while a refresh is running returns at once. This includes the refresh
		// that MoveUsers triggers at its end.
		if (IsRefreshing)
		{
			return;
		}
		try
		{
			IsRefreshing = true;
			await Application.Current.Dispatcher.Invoke(async delegate
			{
				HttpClient cl = LoginService.GetDefaultAuthClient();
				try
				{
					GetDiscordVoiceChannelsResponse getDiscordVoiceChannelsResponse = await cl.Request(new GetDiscordVoiceChannels());
					// Clearing happens only after the response arrives. If the request throws, the
					// old channels stay; if the response or its list is null, Channels ends up
					// empty.
					Channels.Clear();
					if (getDiscordVoiceChannelsResponse != null && getDiscordVoiceChannelsResponse.Channels != null)
					{
						foreach (AvalonDiscordChannel channel in getDiscordVoiceChannelsResponse.Channels)
						{
							Channels.Add(channel.ConvertTo<AvalonDiscordChannelItemModel>());
						}
					}
				}
				finally
				{
					cl?.Dispose();
				}
			});
			await CmdRefreshUsersCommand();
		}
		catch (Exception obj)
		{
			_log?.Warn(obj);
		}
		finally
		{
			// The 300 ms delay keeps IsRefreshing true a little longer, so calls arriving just
			// after the refresh completes are still turned away.
			await Task.Delay(300);
			IsRefreshing = false;
		}
	}

	public async Task CmdMoveUserToChannelCommand()
	{
		// If SelectedChannel is not an AvalonDiscordChannelItemModel, channel is null and
		// MoveUsers sends nothing. The selection is then gathered across all channels.
		AvalonDiscordChannelItemModel channel = SelectedChannel as AvalonDiscordChannelItemModel;
		List<AvalonDiscordUserItemModel> selected = Channels.SelectMany((AvalonDiscordChannelItemModel o) => o.Users).Where((AvalonDiscordUserItemModel o) => o.IsSelected)
			.ToList();
		await MoveUsers(channel, selected);
	}

	public async Task CmdMoveInGameUsersToLobbyCommand()
	{
		try
		{
			// The lobby is found by its exact name. If no channel matches, nothing moves, and any
			// exception here is dropped without being logged.
			AvalonDiscordChannelItemModel lobby = Channels.FirstOrDefault((AvalonDiscordChannelItemModel o) => o.Name == "Lobby");
			if (lobby != null)
			{
				List<AvalonDiscordUserItemModel> selected = Channels.Where((AvalonDiscordChannelItemModel o) => !(o.Id == lobby.Id)).SelectMany((AvalonDiscordChannelItemModel o) => o.Users).Where((AvalonDiscordUserItemModel o) => o.IsOnline)
					.ToList();
				await MoveUsers(lobby, selected);
			}
		}
		catch (Exception)
		{
		}
	}

	public async Task MoveUsers(AvalonDiscordChannelItemModel channel, List<AvalonDiscordUserItemModel> selected)
	{
		// The work runs on a thread pool thread, so every change to the bound collections is
		// marshalled back through Dispatcher.InvokeAsync.
		await Task.Run(async delegate
		{
			try
			{
				HttpClient cl = LoginService.GetDefaultAuthClient();
				try
				{
					// An empty selection or a null target skips all requests, but the client is
					// still disposed.
					if (channel != null && selected.Count > 0)
					{
						AvalonDiscordUserItemModel first = selected.FirstOrDefault();
						if (first != null)
						{
							// Only the first user's channel counts as the source. For the lobby
							// move, which gathers users from several channels, users outside that
							// channel stay listed there until the final refresh.
							AvalonDiscordChannelItemModel previous = Channels.FirstOrDefault((AvalonDiscordChannelItemModel o) => o.Id == first.VoiceChannel.Id);
							await Application.Current.Dispatcher.InvokeAsync(delegate
							{
								if (previous != null)
								{
									foreach (AvalonDiscordUserItemModel item in selected)
									{
										previous.Users.Remove(item);
									}
								}
							});
						}
						await Application.Current.Dispatcher.InvokeAsync(delegate
						{
							channel.Users.AddRange(selected);
						});
						// Requests are sent one at a time, each carrying the target channel Id and
						// one user Id.
						foreach (AvalonDiscordUserItemModel user in selected)
						{
							await cl.Request(new MoveDiscordUser
							{
								ChannelId = channel.Id,
								DiscordUserId = user.Id
							});
						}
						// After a one-second pause, the refresh replaces these local edits with
						// the server's state.
						await Task.Delay(1000);
						await CmdRefreshChannelsCommand();
					}
				}
				finally
				{
					cl?.Dispose();
				}
			}
			catch (Exception obj3)
			{
				_log?.Warn(obj3);
			}
		});
	}

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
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

	private void ChannelCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
	{
		// Accepts any item that is an AvalonDiscordChannel and leaves the default for other items.
		// ChannelFilterText is not read here.
		if (e.Item is AvalonDiscordChannel)
		{
			e.Accepted = true;
		}
	}

	private void UserCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
	{
		if (e.Item is AvalonDiscordUser)
		{
			e.Accepted = true;
		}
	}
}
