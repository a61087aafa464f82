/*
 * Holds a single value in a dependency property on a Freezable, so XAML can declare these proxies
 * in resources and bind through them. The generic base stores a T, the two named subclasses close
 * it over specific view models, and BindingProxy holds any object.
 */
using System.Windows;
using Welrenia.Avalon.Client.View.Chat;
using Welrenia.Avalon.Client.View.Character;

namespace Welrenia.Avalon.Client.Extensions;


public class TypedBindingProxy<T> : Freezable
{
    /// <summary>
    /// Freezable requires this override to create new instances when it copies itself, so each
    /// class returns a fresh instance of its own type.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new TypedBindingProxy<T>();
    }

    public T Data
    {
        get { return (T)GetValue(DataProperty); }
        set { SetValue(DataProperty, value); }
    }

    /// <summary>
    /// Reads and writes the same DataProperty as Data, so Model and Data are two names for one
    /// stored value.
    /// </summary>
    public T Model
    {
        get { return (T)this.GetValue(DataProperty); }
        set { this.SetValue(DataProperty, value); }
    }

    // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(T), typeof(TypedBindingProxy<T>), new UIPropertyMetadata(null));
}

/// <summary>
/// A non-generic subclass that XAML can name directly, since plain XAML markup cannot instantiate a
/// generic type.
/// </summary>
public class ChatViewModelBindingProxy : TypedBindingProxy<ChatViewModel>
{
    public ChatViewModelBindingProxy() : base()
    {
    }
}

public class EditEquipmentViewModelBindingProxy : TypedBindingProxy<EditEquipmentViewModel>
{
}

/// <summary>
/// Untyped counterpart of TypedBindingProxy, storing any object with no cast on read.
/// </summary>
public class BindingProxy : Freezable
{
    protected override Freezable CreateInstanceCore()
    {
        return new BindingProxy();
    }

    public object Data
    {
        get { return GetValue(DataProperty); }
        set { SetValue(DataProperty, value); }
    }

    // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
}
