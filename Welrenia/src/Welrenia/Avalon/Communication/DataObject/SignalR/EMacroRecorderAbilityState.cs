/*
 * Macro recorder ability states: Disabled 0, Added 1, Deleted 2.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public enum EMacroRecorderAbilityState
{
    Disabled = 0,
    Added = 1,
    Deleted = 2,
}
