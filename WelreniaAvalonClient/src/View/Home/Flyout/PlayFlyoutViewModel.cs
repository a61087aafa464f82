/*
 * Drives the play flyout, where the selected list index chooses between launching the game
 * (Setup), arena queueing (Ranked, Unranked) and Custom, which does nothing. Changing the index
 * updates the queue's ranked and unranked flags, and PlayCommand's availability is recomputed
 * whenever one of its observed properties raises a change. Running PlayCommand branches on the
 * index. The arena branch builds an arena settings flag set and then works as a toggle: it
 * requests a match when not queued and cancels when already queued. The view assigns itself to
 * View after construction, which selects the matching list item, and failures are reported through
 * the view's status flyout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using RalvoZa.Controllers.Group;
using Welrenia.Avalon.Client.Services.Game;
using Prism.Commands;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Flyout;
using Microsoft.AspNetCore.SignalR.Client;
using EArenaSettings = RalvoZa.Controllers.Group.EArenaSettings;
using Application = System.Windows.Application;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Home.Flyout
{
    public class PlayFlyoutViewModel : INotifyPropertyChanged
    {
        private readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationCommands _applicationCommands;
        public ApplicationCommands ApplicationCommands
        {
            get => this._applicationCommands;
            set
            {
                if (object.Equals(value, this._applicationCommands)) return;
                this._applicationCommands = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads LoginService.GameService on every access rather than keeping its own copy, so it
        /// follows whatever game service the login service currently holds.
        /// </summary>
        public GameService GameService => LoginService.GameService;

        private bool _isCharacterSelectOpen;
        public bool IsCharacterSelectOpen
        {
            get => this._isCharacterSelectOpen;
            set
            {
                if (value == this._isCharacterSelectOpen) return;
                this._isCharacterSelectOpen = value;
                this.OnPropertyChanged();
            }
        }

        public LoginService LoginService { get; }
        public MainControlViewModel MainControlViewModel { get; }
        private DelegateCommand _playCommand;
        public DelegateCommand PlayCommand
        {
            // Created on first read. ObservesProperty makes Prism re-query CanFindMatchButton
            // whenever one of these properties raises PropertyChanged, including changes along the
            // nested GameService paths.
            get => this._playCommand ?? (this._playCommand = new DelegateCommand(async () => { await this.CmdPlayCommand(); }, this.CanFindMatchButton)
                .ObservesProperty(() => this.SelectedListIndex)
                .ObservesProperty(() => this.GameService.QueueSettings.CanQueue)
                .ObservesProperty(() => this.GameService.IsGameExecutableFound)
                .ObservesProperty(() => this.GameService.GameLoginSettings.SelectedLogin));
        }

        private EPlayFlyoutSelectedIndex _selectedListIndex;
        public EPlayFlyoutSelectedIndex SelectedListIndex
        {
            get => this._selectedListIndex;
            set
            {
                if (value == this._selectedListIndex)
                {
                    return;
                }
                this._selectedListIndex = value;
                // HandleChangedValue runs before PropertyChanged, so QueueSettings.IsRanked and
                // IsUnranked already match the new index when listeners react.
                this.HandleChangedValue(value);
                this.OnPropertyChanged();
            }
        }

        private PlayFlyoutView _view;

        public PlayFlyoutView View
        {
            get => this._view;
            set
            {
                if (Equals(value, this._view)) return;
                this._view = value;

                if (value != null)
                {
                    try
                    {
                        // The enum's integer value is used as the item position. A missing item
                        // throws, which is logged as a warning, so attaching the view still
                        // finishes and PropertyChanged is still raised.
                        this.View.ExpanderListView.SelectedItem = this.View.ExpanderListView.Items[(int)this.SelectedListIndex];
                    }
                    catch (Exception e)
                    {
                        this._log?.Warn(e);
                    }
                }

                this.OnPropertyChanged();
            }
        }

        public PlayFlyoutViewModel(LoginService loginService, ApplicationCommands applicationCommands)
        {
            this.ApplicationCommands = applicationCommands;
            this.LoginService = loginService;
            // The static current instance is read once here, so a later replacement of it is not
            // seen by this object.
            this.MainControlViewModel = MainControlViewModel.CurrentMainControlViewModel;
            // This goes through the setter, so if Setup differs from the field's current value,
            // HandleChangedValue runs and clears both the ranked and the unranked flag.
            this.SelectedListIndex = EPlayFlyoutSelectedIndex.Setup;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Ranked sets only IsRanked and Unranked sets only IsUnranked. Setup and Custom leave both
        /// flags false.
        /// </summary>
        private void HandleChangedValue(EPlayFlyoutSelectedIndex value)
        {
            this.GameService.QueueSettings.IsRanked = value == EPlayFlyoutSelectedIndex.Ranked;
            this.GameService.QueueSettings.IsUnranked = value == EPlayFlyoutSelectedIndex.Unranked;
        }
        /// <summary>
        /// Custom and unknown values are never enabled. Ranked and Unranked both depend only on
        /// QueueSettings.CanQueue. Setup needs the game executable to have been found and a login
        /// to be selected.
        /// </summary>
        private bool CanFindMatchButton()
        {
            switch (this.SelectedListIndex)
            {
                case EPlayFlyoutSelectedIndex.Custom:
                    return false;
                case EPlayFlyoutSelectedIndex.Ranked:
                    return this.GameService.QueueSettings.CanQueue;
                case EPlayFlyoutSelectedIndex.Unranked:
                    return this.GameService.QueueSettings.CanQueue;
                case EPlayFlyoutSelectedIndex.Setup:
                    return this.GameService.IsGameExecutableFound &&
                           this.GameService?.GameLoginSettings?.SelectedLogin != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Setup hands the launch to the main control's MainWindowAction. Custom and unknown values
        /// do nothing.
        /// </summary>
        public async Task CmdPlayCommand()
        {
            switch (this.SelectedListIndex)
            {
                case EPlayFlyoutSelectedIndex.Ranked:
                case EPlayFlyoutSelectedIndex.Unranked:
                    await this.HandleArenaQueue();
                    break;
                case EPlayFlyoutSelectedIndex.Setup:
                    this.MainControlViewModel.MainWindowAction.Execute(Game.EGameActionCommand.LaunchGame);
                    break;
                case EPlayFlyoutSelectedIndex.Custom:
                    break;
                default:
                    break;
            }
        }

        private async Task HandleArenaQueue()
        {
            try
            {
                // Flags are combined by OR. For example, Ranked with Classic and realm-specific
                // checked gives Ranked | Classic | RvR. Unranked adds the Unranked flag only for
                // all-pick while grouped with players, and otherwise adds Skirmish if skirmish is
                // chosen. If neither holds, no mode flag is added at all.
                EArenaSettings arenaSettings = 0;
                var queueSettings = this.GameService.QueueSettings;

                if (queueSettings.IsRanked) arenaSettings |= EArenaSettings.Ranked;
                if (queueSettings.IsUnranked)
                {
                    if (queueSettings.IsAllPick && this.LoginService.MyUser.IsGroupedWithPlayers)
                    {
                        arenaSettings |= EArenaSettings.Unranked;
                    }
                    else if (queueSettings.IsSkirmish)
                    {
                        arenaSettings |= EArenaSettings.Skirmish;
                    }
                }

                if (queueSettings.IsClassic) arenaSettings |= EArenaSettings.Classic;
                if (queueSettings.IsRealmSpecific) arenaSettings |= EArenaSettings.RvR;
                
                // The client is disposed when the using block ends, after the awaited request or
                // cancel has returned.
                using (var client = this.LoginService.GetDefaultAuthClient())
                {
                    if (!this.GameService.IsQueued)
                    {
                        // IsStartingQueue blocks a second request while one is still in flight.
                        // The finally block clears it again even when the request throws.
                        if (queueSettings.IsStartingQueue)
                        {
                            return;
                        }

                        try
                        {
                            queueSettings.IsStartingQueue = true;

                            FindArenaMatch data = null;
                            // When the user has a draft id, the request carries only that id as
                            // ArenaId, and the arenaSettings built above are not sent.
                            var draftId = this.LoginService.MyUser.DraftId ?? Guid.Empty;
                            if (draftId != Guid.Empty)
                            {
                                data = new FindArenaMatch() { ArenaId = this.LoginService.MyUser?.DraftId ?? Guid.Empty };
                            }
                            else
                            {
                                data = new FindArenaMatch() { ArenaSettings = arenaSettings };
                            }

                            var response = await client.Request<FindArenaMatchResponse>(data);

                            // On success, the settings the server sends back, not the locally
                            // built flags, are stored on the main window view model.
                            if (response != null && response.Success)
                            {
                                this.GameService.IsQueued = true;
                                MainWindowViewModel.CurrentMainWindowViewModel.CurrentFindingMatchSettings = response.ArenaSettings;
                            }
                            else
                            {
                                this.GameService.IsQueued = false;

                                // If the server gives no message, the text depends on the group.
                                // No group, or a group with one member or fewer, gets the
                                // group-required text, and anything else gets the generic error.
                                if (string.IsNullOrWhiteSpace(response?.ErrorMessage))
                                {
                                    this.View.StatusMessageFlyoutView.Model.StatusMessage =
                                        (this.LoginService.MyUser.Group == null ||
                                         this.LoginService.MyUser.Group.GroupMembers.Count <= 1)
                                            ? "'FIND MATCH' requires a group"
                                            : "Error Finding Match";
                                }
                                else
                                {
                                    this.View.StatusMessageFlyoutView.Model.StatusMessage = response?.ErrorMessage;
                                }
                            }
                        }
                        finally
                        {
                            queueSettings.IsStartingQueue = false;
                        }
                    }
                    else
                    {
                        // This is the cancel half of the toggle. IsQueued is cleared locally
                        // before the cancel request is sent and stays false whatever the response
                        // is.
                        this.GameService.IsQueued = false;

                        var cancelResponse = await client.Request<CancelFindMatchResponse>(new CancelFindMatch());

                        if (cancelResponse != null && cancelResponse.Success)
                        {
                            this.GameService.IsQueued = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from building, requesting or cancelling is logged. The generic
                // message is shown only when a view is attached.
                this._log?.Error(e);
                if (this.View != null)
                {
                    this.View.StatusMessageFlyoutView.Model.StatusMessage = "Error Finding Match";
                }
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs by default equality,
        /// and returns whether it changed.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
