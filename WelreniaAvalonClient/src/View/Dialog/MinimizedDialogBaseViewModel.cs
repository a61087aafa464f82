/*
 * Backs the minimized-dialog view by exposing the modal dialog that ApplicationCommands currently
 * tracks. CurrentModalView is a snapshot: OnVisibleLoaded copies
 * ApplicationCommands.CurrentModalDialogView at call time, and later changes there are not
 * followed until it is called again. CurrentModalView raises PropertyChanged only when a different
 * instance is assigned, and SetField offers the same check generically for other properties. View
 * is a settable back-reference to the view this model serves.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using log4net;

namespace Welrenia.Avalon.Client.View.Dialog
{
    public class MinimizedDialogBaseViewModel : INotifyPropertyChanged
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly LoginService _loginService;
        private ModalDialogView _currentModalView;

        public MinimizedDialogBaseViewModel(LoginService loginService, ApplicationCommands applicationCommands)
        {
            ApplicationCommands = applicationCommands;
            _loginService = loginService;
        }

        public ApplicationCommands ApplicationCommands { get; }

        public ModalDialogView CurrentModalView
        {
            get => _currentModalView;
            set
            {
                if (Equals(value, _currentModalView))
                {
                    return;
                }
                _currentModalView = value;
                OnPropertyChanged();
            }
        }

        public MinimizedDialogBaseView View { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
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

        /// <summary>
        /// Called when the view becomes visible; the assignment notifies only if the tracked dialog
        /// has changed since the last call.
        /// </summary>
        public void OnVisibleLoaded()
        {
            CurrentModalView = ApplicationCommands.CurrentModalDialogView;
        }
    }
}
