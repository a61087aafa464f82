/*
 * A view model that so far only supplies change notification. SetField stores a value and raises
 * PropertyChanged through OnPropertyChanged, which uses the caller's member name when none is
 * passed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Communication.DataObject.DTO;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Prism.Commands;

namespace Welrenia.Avalon.Client.View.Group;

public class AskGroupReadyViewModel : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// The comparison uses EqualityComparer&lt;T&gt;.Default, so assigning an equal value, such as
	/// the same string twice, leaves the field alone, raises nothing and returns false. Otherwise
	/// it assigns, notifies and returns true.
	/// </summary>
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
}
