// Stand-in for the Prism library (Prism.Ioc.IContainerRegistry): written from this client's callers.
namespace Prism.Ioc;

/// <summary>
/// Handed to PrismApplication.RegisterTypes; the client registers through the Unity container
/// itself.
/// </summary>
public interface IContainerRegistry
{
}
