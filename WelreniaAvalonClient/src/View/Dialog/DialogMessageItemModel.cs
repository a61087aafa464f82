/*
 * Holds the state of one message dialog for binding: the header, message, icon, font size, button
 * captions and visibility flags, the custom and minimized content, and the result. Each notifying
 * setter ignores a value equal to the current one and otherwise stores it and raises
 * PropertyChanged. DialogResult stays null until something answers the dialog. Setting Expires to
 * a real time starts a one-shot timer. When the timer fires, it cancels the dialog only if the
 * dialog is still unanswered and that expiry is still current. Every time the timer fires, the
 * dialog is taken out of its minimized state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using Welrenia.Avalon.Communication.Annotations;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;

namespace Welrenia.Avalon.Client.View.Dialog;

public class DialogMessageItemModel : INotifyPropertyChanged
{
    /// <summary>
    /// CancelAction and DeclineAction are plain public fields, so assigning them raises no
    /// PropertyChanged, unlike AffirmAction.
    /// </summary>
    public Action CancelAction;
    public Action DeclineAction;

    /// <summary>
    /// The leading underscore in each default caption is WPF's access-key marker, so as button
    /// content "_Accept" shows as "Accept" with Alt+A as its shortcut.
    /// </summary>
    private string _acceptText = "_Accept";
    private Action _affirmAction;
    private string _cancelText = "_Cancel";
    private object _customContent;
    private string _declineText = "_Decline";
    /// <summary>
    /// A null value means the dialog has not been answered yet. The expiry callback in Expires
    /// relies on this so that it never overwrites an answer.
    /// </summary>
    private System.Nullable<MessageDialogResult> _dialogResult = null;
    private DateTimeOffset? _expires;
    private int _fontSize = 26;
    private string _header;
    private PackIconBase _icon;
    private bool _isAcceptButtonVisible = true;
    private bool _isBypassArenaDialog;
    /// <summary>
    /// By default the accept and decline buttons are visible and the cancel button is hidden.
    /// </summary>
    private bool _isCancelButtonVisible;
    private bool _isDeclineButtonVisible = true;
    private bool _isDialogButtonShowing = true;
    private bool _isDialogTextShowing = true;
    private bool _isMinimized;
    private bool _isNotificationAlert;
    private bool _isSelected;
    private bool _isShowingDialogCloseButton;
    private bool _isShowingHeader = true;
    private bool _isShowingMinimizeButton;
    private string _message;
    private object _minimizeContent;

    public string AcceptText
    {
        get => _acceptText;
        set
        {
            // Each notifying setter returns early when the value is unchanged, so a no-op
            // assignment raises nothing. The string, bool and int setters compare with ==, and the
            // object, Action and icon setters compare through Equals.
            if (value == _acceptText)
            {
                return;
            }

            _acceptText = value;
            OnPropertyChanged(nameof(AcceptText));
        }
    }

    public Action AffirmAction
    {
        get => _affirmAction;
        set
        {
            if (Equals(value, _affirmAction))
            {
                return;
            }

            _affirmAction = value;
            OnPropertyChanged(nameof(AffirmAction));
        }
    }

    public string CancelText
    {
        get => _cancelText;
        set
        {
            if (value == _cancelText)
            {
                return;
            }

            _cancelText = value;
            OnPropertyChanged(nameof(CancelText));
        }
    }

    public object CustomContent
    {
        get => _customContent;
        set
        {
            if (Equals(value, _customContent))
            {
                return;
            }

            _customContent = value;
            OnPropertyChanged(nameof(CustomContent));

            // UpdateContent raises MinimizeContent as well, so anything bound to the minimized
            // content refreshes when the main content is replaced.
            UpdateContent();
        }
    }

    public string DeclineText
    {
        get => _declineText;
        set
        {
            if (value == _declineText)
            {
                return;
            }

            _declineText = value;
            OnPropertyChanged(nameof(DeclineText));
        }
    }

    /// <summary>
    /// DialogMessageCreator, DuplicationKey, IsGlobalAlert, IsReplacingDuplicate and MetroDialog
    /// are auto-properties, so changing them notifies no binding.
    /// </summary>
    public object DialogMessageCreator { get; set; }

    public MessageDialogResult? DialogResult
    {
        get => _dialogResult;
        set
        {
            if (value == _dialogResult)
            {
                return;
            }

            _dialogResult = value;
            OnPropertyChanged(nameof(DialogResult));
        }
    }

    public string DuplicationKey { get; set; }

    public DateTimeOffset? Expires
    {
        get => _expires;
        set
        {
            if (Equals(value, _expires))
            {
                return;
            }

            _expires = value;

            // A null value and DateTimeOffset.MinValue both mean no expiry: the value is still
            // stored and announced, but no timer is started.
            if (value is { } dto && dto != DateTimeOffset.MinValue)
            {
                // The subtraction compares instants, so the offsets cancel out. For example,
                // 12:00+02:00 minus a UtcNow of 10:00Z gives zero.
                var timeToExpire = dto - DateTimeOffset.UtcNow;
                if (timeToExpire < TimeSpan.Zero)
                {
                    // A past expiry is clamped to zero because CancellationTokenSource rejects
                    // negative delays other than -1 ms. The callback then runs without waiting.
                    timeToExpire = TimeSpan.Zero;
                }

                var expireTask = new CancellationTokenSource(timeToExpire);
                // The callback compares against the value assigned in this call. For example, set
                // Expires to now+10 s and then to now+60 s. At 10 s the first timer fires, but
                // Expires no longer equals its captured value, so DialogResult is left alone. Only
                // the second timer can cancel the dialog.
                expireTask.Token.Register(() =>
                {
                    if (DialogResult == null && Expires == value)
                    {
                        DialogResult = MessageDialogResult.Canceled;
                    }

                    // This line runs on every expiry, even when the dialog was already answered or
                    // Expires has since changed, so an expired dialog always comes back out of the
                    // minimized state.
                    IsMinimized = false;
                });
                expireTask.CancelAfter(timeToExpire);
            }

            OnPropertyChanged(nameof(Expires));
        }
    }

    public int FontSize
    {
        get => _fontSize;
        set
        {
            if (value == _fontSize)
            {
                return;
            }

            _fontSize = value;
            OnPropertyChanged(nameof(FontSize));
        }
    }

    public string Header
    {
        get => _header;
        set
        {
            if (value == _header)
            {
                return;
            }

            _header = value;
            OnPropertyChanged(nameof(Header));
        }
    }

    public PackIconBase Icon
    {
        get => _icon;
        set
        {
            if (Equals(value, _icon))
            {
                return;
            }

            _icon = value;
            OnPropertyChanged(nameof(Icon));
        }
    }

    public bool IsAcceptButtonVisible
    {
        get => _isAcceptButtonVisible;
        set
        {
            if (value == _isAcceptButtonVisible)
            {
                return;
            }

            _isAcceptButtonVisible = value;
            OnPropertyChanged(nameof(IsAcceptButtonVisible));
        }
    }

    public bool IsBypassArenaDialog
    {
        get => _isBypassArenaDialog;
        set
        {
            if (value == _isBypassArenaDialog)
            {
                return;
            }

            _isBypassArenaDialog = value;
            OnPropertyChanged(nameof(IsBypassArenaDialog));
        }
    }

    public bool IsCancelButtonVisible
    {
        get => _isCancelButtonVisible;
        set
        {
            if (value == _isCancelButtonVisible)
            {
                return;
            }

            _isCancelButtonVisible = value;
            OnPropertyChanged(nameof(IsCancelButtonVisible));
        }
    }

    public bool IsDeclineButtonVisible
    {
        get => _isDeclineButtonVisible;
        set
        {
            if (value == _isDeclineButtonVisible)
            {
                return;
            }

            _isDeclineButtonVisible = value;
            OnPropertyChanged(nameof(IsDeclineButtonVisible));
        }
    }

    public bool IsDialogButtonShowing
    {
        get => _isDialogButtonShowing;
        set
        {
            if (value == _isDialogButtonShowing)
            {
                return;
            }

            _isDialogButtonShowing = value;
            OnPropertyChanged(nameof(IsDialogButtonShowing));
        }
    }

    public bool IsDialogTextShowing
    {
        get => _isDialogTextShowing;
        set
        {
            if (value == _isDialogTextShowing)
            {
                return;
            }

            _isDialogTextShowing = value;
            OnPropertyChanged(nameof(IsDialogTextShowing));
        }
    }

    public bool IsGlobalAlert { get; set; }

    public bool IsMinimized
    {
        get => _isMinimized;
        set
        {
            if (value == _isMinimized)
            {
                return;
            }

            _isMinimized = value;
            OnPropertyChanged(nameof(IsMinimized));
        }
    }

    public bool IsNotificationAlert
    {
        get => _isNotificationAlert;
        set
        {
            if (value == _isNotificationAlert)
            {
                return;
            }

            _isNotificationAlert = value;
            OnPropertyChanged(nameof(IsNotificationAlert));
        }
    }

    public bool IsReplacingDuplicate { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (value == _isSelected)
            {
                return;
            }

            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    public bool IsShowingDialogCloseButton
    {
        get => _isShowingDialogCloseButton;
        set
        {
            if (value == _isShowingDialogCloseButton)
            {
                return;
            }

            _isShowingDialogCloseButton = value;
            OnPropertyChanged(nameof(IsShowingDialogCloseButton));
        }
    }

    public bool IsShowingHeader
    {
        get => _isShowingHeader;
        set
        {
            if (value == _isShowingHeader)
            {
                return;
            }

            _isShowingHeader = value;
            OnPropertyChanged(nameof(IsShowingHeader));
        }
    }

    public bool IsShowingMinimizeButton
    {
        get => _isShowingMinimizeButton;
        set
        {
            if (value == _isShowingMinimizeButton)
            {
                return;
            }

            _isShowingMinimizeButton = value;
            OnPropertyChanged(nameof(IsShowingMinimizeButton));
        }
    }

    public string Message
    {
        get => _message;
        set
        {
            if (value == _message)
            {
                return;
            }

            _message = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    public ModalDialogView MetroDialog { get; set; }

    public object MinimizeContent
    {
        get => _minimizeContent;
        set
        {
            if (Equals(value, _minimizeContent))
            {
                return;
            }

            _minimizeContent = value;
            OnPropertyChanged(nameof(MinimizeContent));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Every setter passes nameof explicitly. CallerMemberName supplies the name only when no
    /// argument is given.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// This method raises both content properties without changing either one. Because the setters
    /// skip equal references, it is how a caller makes bindings re-read content whose reference
    /// stayed the same.
    /// </summary>
    public void UpdateContent()
    {
        OnPropertyChanged(nameof(MinimizeContent));
        OnPropertyChanged(nameof(CustomContent));
    }
}
