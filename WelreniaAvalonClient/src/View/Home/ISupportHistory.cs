/*
 * Requires implementers to expose a settable integer history index.
 */
namespace Welrenia.Avalon.Client.View.Home;

public interface ISupportHistory
{
    int HistoryIndex { get; set; }
}
