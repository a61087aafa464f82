/*
 * One viewer of a shared replay: whether they host it and whether they may change playback.
 */
namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

public class AvalonReplayViewer : IAvalonReplayViewer
{
    public bool IsHost { get; set; }
    public bool CanAdjustPlayback { get; set; }
    public Guid UserId { get; set; }
}
