/*
 * Kinds of floating combat text, numbered 0 to 3.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public enum EFloatingMessageType
{
    Damage = 0,
    Healing = 1,
    Spell = 2,
    DamageTaken = 3,
}
