/*
 * Holds the character shown in a minimized suggestion dialog and raises PropertyChanged through
 * SetField when SuggestedCharacter changes. The injected LoginService is kept in a field.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using log4net;

namespace Welrenia.Avalon.Client.View.Dialog;

public class SuggestedDialogMinimizedViewModel : INotifyPropertyChanged
{     
    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly LoginService _loginService;
    private AvalonCharacter _suggestedCharacter;

    public SuggestedDialogMinimizedViewModel(LoginService loginService)
    {
        _loginService = loginService;
    }

    public AvalonCharacter SuggestedCharacter { get => _suggestedCharacter; set => SetField(ref _suggestedCharacter, value); }
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// SetField compares using the type's default equality comparer, which is reference equality
    /// for a class without its own Equals. If the value is unchanged it returns false and raises
    /// nothing. Otherwise it stores the value and notifies under the calling property's name.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
