/*
 * Holds a user's display name, username, password, id, profile image and machine id, and raises
 * PropertyChanged when any of them changes. Each setter compares the new value with its backing
 * field and returns early on a match, so assigning the same value raises no event.
 */
#region

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Client.ItemModel;

public class ClientUser : IClientUser, INotifyPropertyChanged
{
	#region Methods

	#region Interface Methods

	/// <summary>
	/// ProfileImage and MachineId are left out of the text.
	/// </summary>
	public override string ToString()
	{
		return $"{nameof( DisplayName )}: {DisplayName}, " +
		       $"{nameof( Username )}: {Username}, " +
		       $"{nameof( Password )}: {Password}, " +
		       $"{nameof( UserId )}: {UserId}";
	}

	#endregion

	#region Extended Methods

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
	}

	#endregion

	#endregion

	#region Properties

	#region Interface Properties

	private string _displayName;

	public string DisplayName
	{
		get => _displayName;
		set
		{
			// String == compares contents, so an equal string in a different instance raises
			// nothing.
			if( value == _displayName ) return;
			_displayName = value;
			OnPropertyChanged(nameof( DisplayName ));
		}
	}

	private string _password;
	public string Password
	{
		get => _password;
		set
		{
			if( value == _password ) return;
			_password = value;
			OnPropertyChanged(nameof( Password ));
		}
	}

	private Guid _userId;
	public Guid UserId
	{
		get => _userId;
		set
		{
			if( value.Equals( _userId ) )
				return;
			_userId = value;
			OnPropertyChanged( nameof(UserId) );
		}
	}

	private string _profileImage;
	public string ProfileImage
	{
		get => _profileImage;
		set
		{
			if( value == _profileImage ) return;
			_profileImage = value;
			OnPropertyChanged(nameof( ProfileImage ));
		}
	}

	#endregion

	#region Extended Properties

	private Guid? _machineId;

	public Guid? MachineId
	{
		get => _machineId;
		set
		{
			// Nullable.Equals treats two nulls as equal, so clearing an id that is already null
			// raises nothing.
			if( Nullable.Equals( value, _machineId ) )
				return;
			_machineId = value;
			OnPropertyChanged( nameof(MachineId) );
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;
	
	private string _username;
	public string Username
	{
		get => _username;
		set
		{
			if( value == _username ) return;
			_username = value;
			OnPropertyChanged(nameof( Username ));
		}
	}

	#endregion

	#endregion
}
