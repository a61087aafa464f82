/*
 * View model for the password dialog content. It keeps the LoginService passed to its constructor
 * and provides the standard change-notification helpers. SetField is the compare, assign and
 * notify pattern for property setters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using log4net;

namespace Welrenia.Avalon.Client.View.Dialog.Content
{
    public class PasswordDialogContentViewModel : INotifyPropertyChanged
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly LoginService _loginService;

        public PasswordDialogContentViewModel(LoginService loginService)
        {
            _loginService = loginService;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Example: if field already holds 5, SetField(ref field, 5) returns false and raises
        /// nothing; passing 6 stores it, raises PropertyChanged with the caller's property name and
        /// returns true.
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
}
