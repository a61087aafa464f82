/*
 * A non-generic subclass, so XAML can declare a binding proxy for ObserverViewModel as a resource.
 */
using Welrenia.Avalon.Client.Extensions;

namespace Welrenia.Avalon.Client.View.Arena;

public class ObserverViewModelBindingProxy : TypedBindingProxy<ObserverViewModel>
{
}
