/*
 * Drives the arena ready check, in which the player confirms their class, then accepts, while a
 * timer tick closes the dialog when the check ends. The first press of AcceptMatchCommand only
 * confirms the class, and AcceptArenaReady is sent once IsConfirmed is true. On success the user
 * is marked ready, the game is launched hidden if it is not open, and the dialog is accepted
 * silently. CmdDecline stops the timer and sends DeclineArenaReady. DialogItem and Expires must be
 * set before the first tick, because the timer starts with the model and each tick reads both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Game;
using RalvoZa.Controllers.Group;
using log4net;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Unity;

namespace Welrenia.Avalon.Client.View.Arena;

/// <summary>
/// Backs the ready-check dialog. A 300 ms timer counts down toward Expires and closes the dialog
/// once time runs out or every member of both groups is ready. IMultiView: each ready check's
/// view gets its own model, so the stopped timer of an earlier check is not reused.
/// </summary>
public class AskReadyArenaViewModel : INotifyPropertyChanged, IMultiView {
    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly DispatcherTimer _dispatcherTimer;
    private readonly LoginService _loginService;
    private DelegateCommand _acceptMatchCommand;
    private GroupItemModel _allyGroup;
    private DelegateCommand _confirmClassCommand;
    private DialogMessageItemModel _dialogItem;
    private double _elapsedSeconds;
    private DateTimeOffset _expires;
    private bool _isConfirmed;
    private double _maxSeconds;
    private GroupItemModel _opposingGroup;
    private double _secondsRemaining;

    public DelegateCommand AcceptMatchCommand {
        get {
            // Created on first read. CanAcceptMatch returns true, so the button stays enabled and
            // CmdAcceptMatchCommand decides between confirming and accepting.
            return _acceptMatchCommand ??= new DelegateCommand(async () => await CmdAcceptMatchCommand(), CanAcceptMatch);
        }
    }

    public GroupItemModel AllyGroup {
        get => _allyGroup;
        set {
            if (Equals(value, _allyGroup)) return;
            _allyGroup = value;
            OnPropertyChanged();
        }
    }
    public DelegateCommand ConfirmClassCommand {
        get {
            // ObservesProperty makes Prism re-run CanConfirmClass whenever SelectedCharacterLogin
            // raises a change, so choosing another character re-checks the ban rule.
            return _confirmClassCommand ??= new DelegateCommand(async () => await CmdConfirmClassCommand(), CanConfirmClass).ObservesProperty(() => _loginService.GameService.SelectedCharacterLogin);
        }
    }

    public DialogMessageItemModel DialogItem {
        get => _dialogItem;
        set {
            if (Equals(value, _dialogItem)) return;
            _dialogItem = value;
            OnPropertyChanged();
        }
    }

    public double ElapsedSeconds {
        get => _elapsedSeconds;
        set {
            if (value.Equals(_elapsedSeconds)) return;
            _elapsedSeconds = value;
            OnPropertyChanged();
        }
    }

    public DateTimeOffset Expires {
        get => _expires;
        set {
            if (value.Equals(_expires)) return;
            _expires = value;
            OnPropertyChanged();
        }
    }

    public GameService GameService { get; set; }

    public bool IsAcceptButtonHidden {
        get {
            // Hidden only when both conditions hold. MyUser.IsReady does not notify this model, so
            // IsConfirmed's setter and the accept path raise this property by hand.
            if (_loginService.MyUser.IsReady && IsConfirmed)
                return true;

            return false;
        }
    }

    public bool IsConfirmed {
        get => _isConfirmed;
        set {
            if (value == _isConfirmed) return;
            _isConfirmed = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsAcceptButtonHidden));
        }
    }

    public MainControlViewModel MainControlViewModel { get; set; }

    public double MaxSeconds {
        get => _maxSeconds;
        set {
            if (value.Equals(_maxSeconds)) return;
            _maxSeconds = value;
            OnPropertyChanged();
        }
    }

    public GroupItemModel OpposingGroup {
        get => _opposingGroup;
        set {
            if (Equals(value, _opposingGroup)) return;
            _opposingGroup = value;
            OnPropertyChanged();
        }
    }

    public double SecondsRemaining {
        get => _secondsRemaining;
        set {
            if (value.Equals(_secondsRemaining)) return;
            _secondsRemaining = value;
            OnPropertyChanged();
        }
    }

    public AskReadyArenaView View { get; set; }

    public AskReadyArenaViewModel(LoginService loginService, GameService gameService) {
        GameService = gameService;
        _loginService = loginService;
        MainControlViewModel = App.UnityContainer.Resolve<MainControlViewModel>();
        // This constructor starts the timer at once. Ticks run on the dispatcher of the
        // constructing thread, so building the model on the UI thread lets the callback touch
        // bound properties.
        _dispatcherTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(300), DispatcherPriority.Normal,
                                               UpdateCallback, Dispatcher.CurrentDispatcher);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private bool CanAcceptMatch() {
        return true;
    }

    private bool CanConfirmClass() {
        // Returns false when no character is selected, true outside a class draft, and false only
        // when the current draft lists the character's class as banned.
        var gameCharacterItemModel = _loginService?.GameService?.SelectedCharacterLogin?.GameCharacter;

        if (gameCharacterItemModel == null) return false;

        // A DraftId of Guid.Empty, or none, means the user is not in a class draft, so bans do not apply.
        var isNotOnClassDraft = (_loginService?.MyUser?.DraftId ?? Guid.Empty) == Guid.Empty;

        if (isNotOnClassDraft)
            return true;
        
        // The == true turns a missing draft view model or class list (null) into false, so
        // confirmation is then allowed.
        if (DraftViewModel.CurrentDraftViewModel?.CharacterClasses?.Any(o =>
                o.IsBanned && o.Class == gameCharacterItemModel.Class) == true)
            return false;

        return true;
    }

    public async Task CmdAcceptMatchCommand() {
        try {

            // With two presses, the first one only sets IsConfirmed and returns. The second one
            // reaches the request below.
            if (IsConfirmed == false) {
                await CmdConfirmClassCommand();
                return;
            }

            // The request runs on a pool thread. Any exception, including a failed request,
            // reaches the outer catch and is logged at Info level.
            await Task.Run(async () => {
                var client = _loginService.GetDefaultAuthClient();
                try {
                    var matchArenaResponse = await HttpUtil.Request<AcceptArenaReadyResponse>(client, new AcceptArenaReady());

                    // A null response or Success false leaves the user unready and the dialog
                    // open.
                    if (matchArenaResponse is { Success: true }) {
                        _loginService.MyUser.IsReady = true;
                        OnPropertyChanged(nameof(IsAcceptButtonHidden));
                        if (GameService.IsGameOpen == false)
                            MainControlViewModel?.MainWindowAction.Execute(EGameActionCommand.LaunchGameHidden);
                        // The accept runs only after IsReady is set, so the dialog closes with the
                        // user already marked ready.
                        await DialogItem.MetroDialog.Model.CmdAcceptSilentCommand(DialogItem);
                    }
                } finally {
                    // Disposed in finally, so the client is released even when the request throws.
                    client?.Dispose();
                }
            });
        } catch (Exception e) {
            _log?.Info(e);
        }
    }

    public async Task CmdConfirmClassCommand() {
        // Toggles rather than sets, so a second call clears the confirmation.
        IsConfirmed = !IsConfirmed;
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
        // Returns false and raises nothing when the default comparer finds the values equal.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    public async Task CmdDecline() {
        try {
            // The timer is stopped before the request, so no later tick can close the dialog
            // through the accept path after a decline. Request errors are swallowed.
            _dispatcherTimer?.Stop();
            using var client = _loginService.GetDefaultAuthClient();
            await HttpUtil.Request<DeclineArenaReadyResponse>(client, new DeclineArenaReady());
        } catch (Exception e) {
            // ignored
        }
    }

    private async void UpdateCallback(object sender, EventArgs e) {

        if (DialogItem.MetroDialog != null) {
            // MaxSeconds is captured on the first tick, while it is still 0. For example, if
            // Expires is 10 s away on that tick, MaxSeconds is 10, and at 4 s remaining
            // ElapsedSeconds is 6.
            if (MaxSeconds == 0)
                MaxSeconds = (Expires - DateTimeOffset.UtcNow).TotalSeconds;

            // Clamped at 0 so the countdown and progress never go past their ends.
            SecondsRemaining = Math.Max(0, (Expires - DateTimeOffset.UtcNow).TotalSeconds);
            ElapsedSeconds = MaxSeconds - SecondsRemaining;

            // A null group or member list counts as not ready. An empty member list counts as
            // ready, because All returns true on it.
            var allReady = AllyGroup?.GroupMembers?.All(o => o?.IsReady == true) == true && OpposingGroup?.GroupMembers?.All(o => o?.IsReady == true) == true;
            // Stop if expired
            if (SecondsRemaining <= 0 || allReady) {
                // Restores a minimized dialog so the player sees it close.
                DialogItem.IsMinimized = false;
                // Check if dialog is visible
                if (View != null && View.IsVisible) {
                    // A dialog with no result yet is treated as timed out, so it is marked
                    // Canceled and cancelled first. The accept command runs after it in both
                    // cases.
                    if (DialogItem.DialogResult == null) {
                        DialogItem.DialogResult =  MessageDialogResult.Canceled;
                        await DialogItem.MetroDialog.Model.CmdCancelCommand(DialogItem);
                    }
                    await DialogItem.MetroDialog.Model.CmdAcceptCommand(DialogItem);
                    _dispatcherTimer?.Stop();
                    // The game window is brought forward only when everyone was ready and the game
                    // is already open.
                    if (GameService.IsGameOpen && allReady) {
                        GameViewModel.CurrentGameViewModel.ActivateGame();
                    }
                }
            }
        }
    }
}
