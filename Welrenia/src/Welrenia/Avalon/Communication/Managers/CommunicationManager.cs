/*
 * Internal class that declares no members or behaviour.
 */
namespace Welrenia.Avalon.Communication.Managers;

internal class CommunicationManager
{
}
