/*
 * Pairs a group event kind with the group it applies to.
 */
namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class GroupUpdatedEvent
{
    public ESignalRGroupEvent GroupEvent { get; set; }

    public DOL.Controllers.ApiAvalonGroup Group { get; set; }
}
