/*
 * Holds the matchmaking queue choices as observable state for the UI. Queue modes live as bits in
 * one EQueueSettings value, while class roles are kept both as separate bools and as bits in an
 * EClassQueueSettings value. Each mode property reads and writes its bit through ToggleQueueBit,
 * which goes through the QueueFlags setter, so a single change raises notifications for
 * QueueFlags, CanQueue and the mode itself. CanQueue is recomputed on every read from the flags,
 * the ranked and starting state and the logged-in user's group state.
 */
using System;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.Annotations;
using System.ComponentModel;

namespace Welrenia.Avalon.Client.Services.Game;

public class QueueSettings : INotifyPropertyChanged {
    /// <summary>
    /// False while a queue start is in progress or when no mode bit is set. A grouped user who is
    /// ranked needs either a non-empty DraftId, or Skirmish or AllPick together with Standard,
    /// Classic or RvR. A grouped unranked user needs Skirmish or AllPick. Anyone else, including
    /// when no user is logged in, needs Skirmish. With the default Standard|AllPick flags a solo
    /// user cannot queue, while a grouped unranked user can.
    /// </summary>
    public bool CanQueue =>
        !IsStartingQueue && QueueFlags != 0
            && (LoginService.Instance?.MyUser?.IsGrouped == true ? (IsRanked
                ? (LoginService.Instance.MyUser.DraftId ?? Guid.Empty) != Guid.Empty
                || (IsSkirmish || IsAllPick) && (IsStandard || IsClassic || IsRealmSpecific)
                : IsSkirmish || IsAllPick) : IsSkirmish);

    /// <summary>
    /// Role bits. The bool role properties below set these bits but never read them, so assigning
    /// ClassQueueSettings directly leaves those bools unchanged.
    /// </summary>
    private EClassQueueSettings _classQueueSettings;
    public EClassQueueSettings ClassQueueSettings {
        get => _classQueueSettings;
        set {
            if (value == _classQueueSettings) {
                return;
            }

            _classQueueSettings = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));

        }
    }

    public bool IsAllPick {
        get => (QueueFlags & EQueueSettings.AllPick) != 0;
        set {
            ToggleQueueBit(value, EQueueSettings.AllPick);
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));
        }
    }

    /// <summary>
    /// Starts with Standard and AllPick set. The mode getters derive from these bits rather than
    /// holding their own state.
    /// </summary>
    private EQueueSettings _queueFlags = EQueueSettings.Standard | EQueueSettings.AllPick;
    private bool _isCaster;
    private bool _isHardSupport;
    private bool _isRanked;
    private bool _isSoftSupport;
    private bool _isStartingQueue;
    private bool _isTank;
    private bool _isUnranked;

    /// <summary>
    /// Role setters store the bool first, then mirror it into ClassQueueSettings, whose setter
    /// raises that property's own notifications.
    /// </summary>
    public bool IsCaster {
        get => _isCaster;
        set {
            if (value == _isCaster) {
                return;
            }

            _isCaster = value;
            ToggleClassBit(value, EClassQueueSettings.Caster);
            OnPropertyChanged();
        }
    }

    public bool IsClassic {
        get => (QueueFlags & EQueueSettings.Classic) != 0;
        set {
            ToggleQueueBit(value, EQueueSettings.Classic);
            OnPropertyChanged();
        }
    }

    public bool IsHardSupport {
        get => _isHardSupport;
        set {
            if (value == _isHardSupport) {
                return;
            }

            _isHardSupport = value;
            ToggleClassBit(value, EClassQueueSettings.HardSupport);
            OnPropertyChanged();
        }
    }

    public bool IsRanked {
        get => _isRanked;
        set {
            if (value == _isRanked) {
                return;
            }

            _isRanked = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));
        }
    }

    public bool IsRealmSpecific {
        get => (QueueFlags & EQueueSettings.RvR) != 0;
        set {
            ToggleQueueBit(value, EQueueSettings.RvR);
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));
        }
    }

    public bool IsSkirmish {
        get => (_queueFlags & EQueueSettings.Skirmish) != 0;
        set {
            ToggleQueueBit(value, EQueueSettings.Skirmish);
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));
        }
    }

    public bool IsSoftSupport {
        get => _isSoftSupport;
        set {
            if (value == _isSoftSupport) {
                return;
            }

            _isSoftSupport = value;
            ToggleClassBit(value, EClassQueueSettings.SoftSupport);
            OnPropertyChanged();
        }
    }

    public bool IsStandard {
        get => (QueueFlags & EQueueSettings.Standard) != 0;
        set {
            ToggleQueueBit(value, EQueueSettings.Standard);
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));
        }
    }

    public bool IsStartingQueue {
        get => _isStartingQueue;
        set {
            if (value == _isStartingQueue) {
                return;
            }

            _isStartingQueue = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));
        }
    }

    public bool IsTank {
        get => _isTank;
        set {
            if (value == _isTank) {
                return;
            }

            _isTank = value;
            ToggleClassBit(value, EClassQueueSettings.Tank);
            OnPropertyChanged();
        }
    }

    public bool IsUnranked {
        get => _isUnranked;
        set {
            if (value == _isUnranked) {
                return;
            }

            _isUnranked = value;
            OnPropertyChanged();
        }
    }

    public EQueueSettings QueueFlags {
        get => _queueFlags;
        set {
            if (value == _queueFlags) {
                return;
            }

            _queueFlags = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CanQueue));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Clears or sets the given bits through the QueueFlags setter, so listeners hear of it only
    /// when the bits actually change. Setting a bit that is already set does nothing.
    /// </summary>
    public void ToggleQueueBit(bool enabled, EQueueSettings setting) {
        if (!enabled) {
            QueueFlags &= ~setting;
        }
        else {
            QueueFlags |= setting;
        }
    }

    /// <summary>
    /// Same pattern for role bits, going through the ClassQueueSettings setter.
    /// </summary>
    public void ToggleClassBit(bool enabled, EClassQueueSettings setting) {
        if (!enabled) {
            ClassQueueSettings &= ~setting;
        }
        else {
            ClassQueueSettings |= setting;
        }
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name when no name is passed, which is why
    /// setters can call this without arguments.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
