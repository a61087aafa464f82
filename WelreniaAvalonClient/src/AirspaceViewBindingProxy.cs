/*
 * Gives TypedBindingProxy a non-generic subclass fixed to AirspaceView, adding no members.
 */
using Welrenia.Avalon.Client.Extensions;
using Welrenia.Avalon.Client.View.Airspace;

namespace Welrenia.Avalon.Client;

public class AirspaceViewBindingProxy : TypedBindingProxy<AirspaceView>
{ }
