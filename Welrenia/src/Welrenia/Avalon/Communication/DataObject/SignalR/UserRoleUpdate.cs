/*
 * Event payload without fields; only its type carries meaning.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class UserRoleUpdate : IEventResponse
{
}
