/*
 * Drives a MahApps modal dialog that shows a collection of DialogMessageItemModel entries, one
 * selected at a time. Accept, decline and cancel record a MessageDialogResult on an item. Once
 * every item has a result, the dialog is hidden through the dialog coordinator; otherwise the last
 * item still without one is selected. Accept-silent only records the result, and minimize toggles
 * an item's minimized state and hides or shows the dialog through ApplicationCommands.
 * MessageCount and HasMultiMessages are refreshed from the collection's change events, and View,
 * set by ModalDialogView, is the dialog passed to each hide call.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Welrenia.Avalon.Communication.Annotations;
using log4net;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;

namespace Welrenia.Avalon.Client.View.Dialog
{
    public class ModalDialogViewModel : INotifyPropertyChanged
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IDialogCoordinator _dialogCoordinator;

        public ModalDialogViewModel(IDialogCoordinator dialogCoordinator = null)
        {
            _dialogCoordinator = DialogCoordinator.Instance;
            // Field initializers run before this body, so the subscription is attached to the
            // initial collection instance.
            var observableCollection = DialogMessages as INotifyCollectionChanged;
            if (observableCollection != null)
            {
                observableCollection.CollectionChanged += ChangedOnCollectionChanged;
            }
            // Raises the MessageCount and HasMultiMessages notifications once for the initial
            // state; the handler ignores its arguments.
            ChangedOnCollectionChanged(null, null);
        }

        private DelegateCommand<object> _acceptCommand;

        private DelegateCommand<object> _acceptSilentCommand;

        private DelegateCommand<object> _cancelCommand;

        private DelegateCommand<object> _declineCommand;

        private int _dialogItemIndex;

        private ObservableCollection<DialogMessageItemModel> _dialogMessages = new ObservableCollection<DialogMessageItemModel>();

        private DelegateCommand<object> _minimizeDialogCommand;

        private DialogMessageItemModel _selectedDialog;

        /// <summary>
        /// Each command is created on first read and cached; later reads return the same instance.
        /// </summary>
        public DelegateCommand<object> AcceptCommand => _acceptCommand ?? (_acceptCommand = new DelegateCommand<object>(async o => await CmdAcceptCommand(o)));

        public DelegateCommand<object> AcceptSilentCommand => _acceptSilentCommand ?? (_acceptSilentCommand = new DelegateCommand<object>(async o => await CmdAcceptSilentCommand(o)));

        public DelegateCommand<object> CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand<object>(async o => await CmdCancelCommand(o)));

        public DelegateCommand<object> DeclineCommand => _declineCommand ?? (_declineCommand = new DelegateCommand<object>(async o => await CmdDeclineCommand(o)));

        public int DialogItemIndex
        {
            get => _dialogItemIndex;
            set
            {
                // Equality is checked before clamping, so assigning -3 while the index is 0 stores
                // 0 and still raises both notifications.
                if (value == _dialogItemIndex) return;
                if (value < 0) value = 0;

                _dialogItemIndex = value;
                OnPropertyChanged();
                // Page is computed from the index, so its bindings must refresh too.
                OnPropertyChanged("Page");
                // Changing the index does not change SelectedDialog; it only flags the current
                // selection as selected.
                if (SelectedDialog != null)
                {
                    SelectedDialog.IsSelected = true;
                }
            }
        }

        public ObservableCollection<DialogMessageItemModel> DialogMessages
        {
            get => _dialogMessages;
            set
            {
                if (Equals(value, _dialogMessages)) return;
                _dialogMessages = value;
                OnPropertyChanged();
            }
        }

        public bool HasMultiMessages => DialogMessages.Count > 1;

        public int MessageCount => DialogMessages.Count;

        public DelegateCommand<object> MinimizeDialogCommand => _minimizeDialogCommand ?? (_minimizeDialogCommand = new DelegateCommand<object>(async o => await CmdMinimizeDialogCommand(o)));

        /// <summary>
        /// Counts from the end: with 3 messages, index 0 gives page 3 and index 2 gives page 1.
        /// </summary>
        public int Page => DialogMessages.Count - DialogItemIndex;

        public DialogMessageItemModel SelectedDialog
        {
            get => _selectedDialog;
            set
            {
                if (Equals(value, _selectedDialog)) return;
                _selectedDialog = value;
                OnPropertyChanged();
            }
        }

        public ModalDialogView View { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Minimize Whatever is hidden beneath the taskbar
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public async Task CmdMinimizeDialogCommand(object obj)
        {
            // Items that do not show a minimize button are ignored.
            var dialogItem = obj as DialogMessageItemModel;
            if (dialogItem != null && dialogItem.IsShowingMinimizeButton)
            {
                // After the toggle, true hides the dialog and false shows it again.
                dialogItem.IsMinimized = !dialogItem.IsMinimized;

                if (dialogItem.IsMinimized)
                {
                    await ApplicationCommands.HideDialog();
                }
                else
                {
                    await ApplicationCommands.ShowDialog();
                }
            }
        }

        /// <summary>
        /// A null or non-item argument does nothing here, unlike accept and decline, which fall
        /// back to SelectedDialog.
        /// </summary>
        public async Task CmdCancelCommand(object obj)
        {
            try
            {
                var dialogItem = obj as DialogMessageItemModel;
                if (dialogItem != null)
                {
                    dialogItem.DialogResult = MessageDialogResult.Canceled;
                    // Example: A already Affirmative and B pending; cancelling B leaves every item
                    // with a result, so the dialog is hidden and selection is not changed.
                    if (DialogMessages.All(o => o.DialogResult != null))
                    {
                        await _dialogCoordinator.HideMetroDialogAsync(this, View);
                        return;
                    }

                    // Example: A and B pending, C just cancelled; B is the last item without a
                    // result and becomes selected. With none left this would be null, but that
                    // case returned above.
                    var lastOrDefault = DialogMessages.LastOrDefault(o => o.DialogResult == null);
                    SelectedDialog = lastOrDefault;
                }
            }
            catch (Exception e)
            {
                // Failures are logged at Info level and not rethrown.
                _log?.Info(e);
            }
        }

        /// <summary>
        ///     will show the next item if there is one or hide the dialog
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public async Task CmdDeclineCommand(object obj)
        {
            try
            {
                // Lets a button with no CommandParameter act on the currently selected item.
                if (obj == null)
                {
                    obj = SelectedDialog;
                }
                var dialogItem = obj as DialogMessageItemModel;
                if (dialogItem != null)
                {
                    // Unlike cancel, decline also sets Expires to DateTimeOffset.MinValue before
                    // recording the result.
                    dialogItem.Expires = DateTimeOffset.MinValue;
                    dialogItem.DialogResult = MessageDialogResult.Negative;
                    if (DialogMessages.All(o => o.DialogResult != null))
                    {
                        await _dialogCoordinator.HideMetroDialogAsync(this, View);
                        return;
                    }

                    var lastOrDefault = DialogMessages.LastOrDefault(o => o.DialogResult == null);
                    SelectedDialog = lastOrDefault;
                }
            }
            catch (Exception e)
            {
                _log?.Info(e);
            }
        }

        /// <summary>
        /// Records acceptance without hiding the dialog or moving the selection; the method
        /// completes synchronously.
        /// </summary>
        public async Task CmdAcceptSilentCommand(object obj)
        {
            var dialogItem = obj as DialogMessageItemModel;
            if (dialogItem != null)
            {
                dialogItem.DialogResult = MessageDialogResult.Affirmative;
            }
        }

        /// <summary>
        ///     will show the next item if there is one or hide the dialog
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public async Task CmdAcceptCommand(object obj)
        {
            try
            {
                if (obj == null)
                {
                    obj = SelectedDialog;
                }
                var dialogItem = obj as DialogMessageItemModel;
                if (dialogItem != null)
                {
                    dialogItem.DialogResult = MessageDialogResult.Affirmative;
                    if (DialogMessages.All(o => o.DialogResult.HasValue))
                    {
                        // Prefers the MetroWindow that contains View; otherwise falls back to the
                        // AirspaceWindow of the current main control, which must itself be usable
                        // as a MetroWindow.
                        var window = (View != null ? TreeHelper.TryFindParent<MetroWindow>(View) : null) ?? MainControlViewModel.CurrentMainControlViewModel?.View?.AirspaceView?.AirspaceWindow;

                        // Only hide if the window is still around...
                        if (window != null && window.IsAnyDialogOpen)
                        {
                            // View.Model is the model ModalDialogView assigned this View to, so it
                            // serves as the dialog context.
                            await _dialogCoordinator.HideMetroDialogAsync(View.Model, View);
                        }
                        return;
                    }
                    // Same selection rule as cancel and decline: the last item whose result is
                    // still unset.
                    var lastOrDefault = DialogMessages.LastOrDefault(o => o.DialogResult.HasValue == false);
                    SelectedDialog = lastOrDefault;
                }
            }
            catch (Exception)
            {
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Both counts are read straight from DialogMessages, so any add, remove or reset changes
        /// them.
        /// </summary>
        private void ChangedOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("MessageCount");
            OnPropertyChanged("HasMultiMessages");
        }
    }
}
