// Stand-in for the Unity.log4net library (Unity.log4net.Log4NetExtension): written from this
// client's callers.
using global::Unity.Builder;
using global::Unity.Extension;
using global::Unity.Strategies;

namespace Unity.log4net;

/// <summary>
/// Makes every resolved log4net ILog the logger of the type it is injected into, or the logger
/// named "root" when it is resolved directly.
/// </summary>
public class Log4NetExtension : UnityContainerExtension
{
    protected override void Initialize()
    {
        Context.Strategies.Add(new LogBuilderStrategy(), UnityBuildStage.PreCreation);
    }

    private sealed class LogBuilderStrategy : BuilderStrategy
    {
        public override void PreBuildUp(ref BuilderContext context)
        {
            if (context.Type != typeof(global::log4net.ILog))
            {
                return;
            }

            context.Existing = context.DeclaringType != null
                ? global::log4net.LogManager.GetLogger(context.DeclaringType)
                : global::log4net.LogManager.GetLogger(typeof(Log4NetExtension).Assembly, "root");
            context.BuildComplete = true;
        }
    }
}
