/*
 * Closes the generic TypedBindingProxy over GameViewModel as a concrete type.
 */
using Welrenia.Avalon.Client.Extensions;

namespace Welrenia.Avalon.Client.View.Game;

public class GameViewModelBindingProxy : TypedBindingProxy<GameViewModel>
{
}
