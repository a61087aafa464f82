// Stand-in for the Prism library (Prism.Unity.PrismIocExtensions and Prism's Unity container
// adapter): written from this client's callers.
using System;
using Prism.Ioc;

namespace Prism.Unity;

public static class PrismIocExtensions
{
    /// <summary>
    /// Hands out the Unity container behind the provider.
    /// </summary>
    public static global::Unity.IUnityContainer GetContainer(this IContainerProvider containerProvider)
    {
        return ((UnityContainerAdapter)containerProvider).Instance;
    }
}

/// <summary>
/// Exposes a Unity container through Prism's container interfaces.
/// </summary>
internal sealed class UnityContainerAdapter : IContainerProvider, IContainerRegistry
{
    public UnityContainerAdapter(global::Unity.IUnityContainer instance)
    {
        Instance = instance;
    }

    public global::Unity.IUnityContainer Instance { get; }

    public object Resolve(Type type)
    {
        return global::Unity.UnityContainerExtensions.Resolve(Instance, type);
    }
}
