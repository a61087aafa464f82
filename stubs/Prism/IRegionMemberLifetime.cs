// Stand-in for the Prism library (Prism.Regions.IRegionMemberLifetime): written from this client's
// callers.
namespace Prism.Regions;

public interface IRegionMemberLifetime
{
    bool KeepAlive { get; }
}
