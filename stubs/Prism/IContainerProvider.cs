// Stand-in for the Prism library (Prism.Ioc.IContainerProvider): written from this client's callers.
using System;

namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);
}
