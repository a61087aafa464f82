// Stand-in for the Prism library (Prism.IActiveAware): written from this client's callers.
using System;

namespace Prism;

public interface IActiveAware
{
    bool IsActive { get; set; }

    event EventHandler IsActiveChanged;
}
