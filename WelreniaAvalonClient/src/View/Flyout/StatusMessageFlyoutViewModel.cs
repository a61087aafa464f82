/*
 * View model for the status flyout's open state and message, whose two setters drive each other.
 */
using Welrenia.Avalon.Client.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;

namespace Welrenia.Avalon.Client.View.Flyout;

public class StatusMessageFlyoutViewModel : INotifyPropertyChanged
{
	private readonly LoginService _loginService;

	public bool IsOpen
	{
		get
		{
			return _isOpen;
		}
		set
		{
			// Setters here raise change notices even when the value is unchanged.
			this._isOpen = value;
			this.OnPropertyChanged("IsOpen");
			// Closing clears the message; because that message is empty, the StatusMessage setter
			// does not reopen the flyout.
			if (!value)
			{
				this.StatusMessage = string.Empty;
			}
		}
	}

	public string StatusMessage
	{
		get
		{
			return _statusMessage;
		}
		set
		{
			this._statusMessage = value;
			this.OnPropertyChanged("StatusMessage");
			// Any value other than the empty string opens the flyout; setting "Connecting" sets
			// IsOpen to true, which leaves the message as it is.
			if (value != string.Empty)
			{
				this.IsOpen = true;
			}
		}
	}

	private readonly ILog _log = LogManager.GetLogger(
		MethodBase.GetCurrentMethod().DeclaringType);

	public StatusMessageFlyoutViewModel(LoginService loginService)
	{
		this._loginService = loginService;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private bool _isOpen;
	private string _statusMessage;

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		if (EqualityComparer<T>.Default.Equals(field, value))
			return false;

		field = value;
		this.OnPropertyChanged(propertyName);
		return true;
	}
}
