/*
 * Lets an async delegate run at most once per time window, keyed by the wrapped method plus an
 * optional extra key; calls inside the window are skipped. The timestamps live in one static
 * dictionary shared by every caller in the process, and entries are never removed.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Welrenia.Avalon.Client.View.Arena
{
    public static class TaskThrottle
    {
        private static ConcurrentDictionary<string, DateTimeOffset> RequestThrottles { get; } = new ConcurrentDictionary<string, DateTimeOffset>();

        public static async Task<object> Throttle( Func<Task<object>> task, TimeSpan throttle, string additionalKey = null)
        {
            // The key comes from the method the delegate wraps, so each caller has its own window.
            var taskName = task.Method.DeclaringType?.FullName + "." + task.Method.Name + "_" + additionalKey;

            if (!string.IsNullOrWhiteSpace(taskName))
            {
                var success = RequestThrottles.TryGetValue(taskName, out var lastSuccess);
                var now = DateTimeOffset.UtcNow;

                // The comparison is strict, so an elapsed time exactly equal to the throttle is
                // still blocked.
                if (!success || (now - lastSuccess) > throttle)
                {
                    // Records the start time before awaiting, so the window runs from when the
                    // task began, and a task that throws still counts as run. Example with a
                    // two-second throttle: a call at 0 s runs, one at 1.5 s returns null and one
                    // at 2.1 s runs.
                    RequestThrottles.AddOrUpdate(taskName, now, (s, offset) => now);
                    return await task();
                }
            }

            // Null means the call was skipped, though a task that ran can also return null itself.
            return null;

        }

        /// <summary>
        /// Follows the same window rule as the result-returning overload; a skipped call simply
        /// completes without running the task.
        /// </summary>
        public static async Task Throttle(Func<Task> task, TimeSpan throttle, string additionalKey = null)
        {
            var taskName = task.Method.DeclaringType?.FullName + "." + task.Method.Name + "_" + additionalKey;

            if (!string.IsNullOrWhiteSpace(taskName))
            {

                var success = RequestThrottles.TryGetValue(taskName, out var lastSuccess);
                var now = DateTimeOffset.UtcNow;

                if (!success || (now - lastSuccess) > throttle)
                {
                    RequestThrottles.AddOrUpdate(taskName, now, (s, offset) => now);
                    await task();
                }
            }
        }
    }
}
