// Stand-in for the Prism library (Prism.Mvvm.ViewModelLocationProvider): written from this client's
// callers.
using System;

namespace Prism.Mvvm;

/// <summary>
/// Finds a view's view model type by naming convention and creates it through the factory.
/// </summary>
public static class ViewModelLocationProvider
{
    private static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

    public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
    {
        _defaultViewModelFactory = viewModelFactory;
    }

    /// <summary>
    /// Creates the view model of the view and hands it to setDataContext; a view without a
    /// matching view model type is left alone.
    /// </summary>
    internal static void AutoWireViewModelChanged(object view, Action<object, object> setDataContext)
    {
        var viewModelType = GetViewModelType(view.GetType());
        if (viewModelType == null)
        {
            return;
        }

        setDataContext(view, _defaultViewModelFactory(view, viewModelType));
    }

    /// <summary>
    /// "A.Views.LoginView" gives "A.ViewModels.LoginViewModel"; "A.MainWindow" gives
    /// "A.MainWindowViewModel". The type is looked up in the view's assembly.
    /// </summary>
    private static Type GetViewModelType(Type viewType)
    {
        var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
        var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
        return viewType.Assembly.GetType(viewName + suffix);
    }
}
