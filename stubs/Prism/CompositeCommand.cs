// Stand-in for the Prism library (Prism.Commands.CompositeCommand): written from this client's callers.
namespace Prism.Commands;

/// <summary>
/// The client only creates these: it registers no command in them and runs none.
/// </summary>
public class CompositeCommand
{
}
