/*
 * A draft team ticker control and its view model. The view takes its TeamTickerViewModel from the
 * DataContext set by its XAML, links the model back to itself, and forwards the FirstCaptain and
 * SecondCaptain dependency properties into the model. The model's StartCommand runs the view's
 * RollCommand with the view as the parameter, and the command is disabled while IsRolling is true.
 * A flip-coin response from the subscription service triggers Roll. Roll sets the ticker duration
 * and movement, keeps IsRolling true for that duration, and then clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Welrenia.Avalon.Client.Extensions;
using Prism.Commands;

namespace Welrenia.Avalon.Client.View.Draft
{
	/// <summary>
	/// Interaction logic for TeamTickerView.xaml
	/// </summary>
	public partial class TeamTickerView
	{
		public static readonly DependencyProperty SecondCaptainProperty = DependencyProperty.Register(
			nameof(SecondCaptain), typeof(Guid), typeof(TeamTickerView), new PropertyMetadata(default(Guid), SecondCaptainPropertyChangedCallback));

		public static readonly DependencyProperty FirstCaptainProperty = DependencyProperty.Register(
			nameof(FirstCaptain), typeof(Guid), typeof(TeamTickerView), new PropertyMetadata(default(Guid), FirstCaptainPropertyChangedCallback));

		/// <summary>
		/// The initializer makes the default true rather than the false that default(bool) gives.
		/// </summary>
		public static readonly DependencyProperty IsButtonVisibleProperty = DependencyProperty.Register(
			nameof(IsButtonVisible), typeof(bool), typeof(TeamTickerView), new PropertyMetadata(default(bool)) { DefaultValue = true });

		public static readonly DependencyProperty RollCommandProperty = DependencyProperty.Register(
			nameof(RollCommand), typeof(DelegateCommand<object>), typeof(TeamTickerView), new PropertyMetadata(default(DelegateCommand<object>)));

		public Guid FirstCaptain
		{
			get => (Guid)GetValue(FirstCaptainProperty);
			set => SetValue(FirstCaptainProperty, value);
		}

		public bool IsButtonVisible
		{
			get => (bool)GetValue(IsButtonVisibleProperty);
			set => SetValue(IsButtonVisibleProperty, value);
		}

		public TeamTickerViewModel Model { get; set; }

		public DelegateCommand<object> RollCommand
		{
			get => (DelegateCommand<object>)GetValue(RollCommandProperty);
			set => SetValue(RollCommandProperty, value);
		}

		public Guid SecondCaptain
		{
			get => (Guid)GetValue(SecondCaptainProperty);
			set => SetValue(SecondCaptainProperty, value);
		}

		public TeamTickerView()
		{
			InitializeComponent();
			// After InitializeComponent the DataContext must already be a TeamTickerViewModel.
			// Otherwise Model is null and the next line throws a NullReferenceException.
			Model = DataContext as TeamTickerViewModel;
			Model.View = this;
		}

		/// <summary>
		/// Copies the new view value into the model. The model setter ignores a value equal to the
		/// current one, so it raises no change event in that case.
		/// </summary>
		private static void SecondCaptainPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is TeamTickerView view)
			{
				view.Model.SecondCaptain = view.SecondCaptain;
			}
		}

		private static void FirstCaptainPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is TeamTickerView view)
			{
				view.Model.FirstCaptain = view.FirstCaptain;
			}
		}
	}

	public class TeamTickerViewModelBindingProxy : TypedBindingProxy<TeamTickerViewModel>
	{
	}

	public class TeamTickerViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		#region Members

		private Guid _firstCaptain;

		private bool _isRolling;

		private Guid _secondCaptain;

		private DelegateCommand _startCommand;

		#endregion Members

		public Guid FirstCaptain
		{
			get => _firstCaptain;
			set
			{
				if (value.Equals(_firstCaptain))
				{
					return;
				}
				_firstCaptain = value;
				OnPropertyChanged();
			}
		}

		public bool IsRolling
		{
			get => _isRolling;
			set
			{
				if (value == _isRolling)
				{
					return;
				}
				_isRolling = value;
				OnPropertyChanged();
			}
		}

		public Guid SecondCaptain
		{
			get => _secondCaptain;
			set
			{
				if (value.Equals(_secondCaptain))
				{
					return;
				}
				_secondCaptain = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Created once on first access. ObservesProperty re-checks CanExecute whenever IsRolling
		/// raises PropertyChanged, so the command is disabled for the length of a roll.
		/// </summary>
		public DelegateCommand StartCommand =>
			_startCommand ??= new DelegateCommand(async () => await CmdStartCommand(), () => !IsRolling)
				.ObservesProperty(() => IsRolling);

		public Services.SubscriptionService SubscriptionService { get; }

		/// <summary>
		/// Starting offset of the ticker, used until the first Roll replaces it.
		/// </summary>
		private double? _tickerMovement = -600;

		public double? TickerMovement
		{
			get => _tickerMovement;
			set
			{
				if (value.Equals(_tickerMovement))
				{
					return;
				}
				_tickerMovement = value;
				OnPropertyChanged();
			}
		}

		private Duration _tickerTimespan = TimeSpan.FromSeconds(3);

		public Duration TickerTimespan
		{
			get => _tickerTimespan;
			set
			{
				if (value.Equals(_tickerTimespan))
				{
					return;
				}
				_tickerTimespan = value;
				OnPropertyChanged();
			}
		}

		public TeamTickerView View { get; set; }

		public System.Collections.ObjectModel.ObservableCollection<ColoredTickerItemModel> TickerItems { get; set; } = new System.Collections.ObjectModel.ObservableCollection<ColoredTickerItemModel>();

		public TeamTickerViewModel(Services.SubscriptionService subscriptionService)
		{
			SubscriptionService = subscriptionService;

			SubscriptionService.FlipCoinResponse += SubscriptionServiceOnFlipCoinResponse;

			// Builds 64 items, counting i down from 64 to 1. Team is i mod 2, and FirstCaptain is
			// true when i mod 4 is 0 or 1. For example, i=64 gives team 0 and true, 63 gives team
			// 1 and false, 62 gives team 0 and false, and 61 gives team 1 and true.
			for (int i = 64; i > 0; i--)
			{
				TickerItems.Add(new ColoredTickerItemModel
				{
					Team = i % 2,
					FirstCaptain = (i % 4) < 2
				});
			}
		}

		public async Task CmdStartCommand()
		{
			try
			{
				// Does nothing when no view is linked or the view has no RollCommand. An exception
				// thrown by the command is swallowed.
				View?.RollCommand?.Execute(View);
			}
			catch (Exception)
			{
			}
		}

		public async Task Roll(TimeSpan tickerTimespan, double tickerMovement)
		{
			try
			{
				// The dispatcher returns the async lambda's Task, so Roll completes only after the
				// full ticker duration has passed.
				await Application.Current.Dispatcher.Invoke(async () =>
				{
					IsRolling = true;
					// The duration is set before the movement, so anything that reacts to the
					// movement change already sees the new duration.
					TickerTimespan = tickerTimespan;
					TickerMovement = tickerMovement;
					// IsRolling stays true until the delay ends, which keeps StartCommand disabled
					// for the whole animation time.
					await Task.Delay(tickerTimespan);
					IsRolling = false;
				});
			}
			catch (Exception)
			{
			}
		}

		#region Events

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}




		/// <summary>
		/// Assigns a value and raises PropertyChanged only when it differs by the default equality
		/// comparer. Returns whether the field changed.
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

		private async void SubscriptionServiceOnFlipCoinResponse(Communication.DataObject.SignalR.FlipCoinResponse resp)
		{
			// A null response is ignored. Otherwise the server's timespan and movement drive Roll.
			if (resp != null)
			{
				await Roll(resp.TickerTimespan, resp.TickerMovement);
			}
		}

		#endregion Events
	}
}
