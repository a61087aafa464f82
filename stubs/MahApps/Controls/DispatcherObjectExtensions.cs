// Stand-in for MahApps.Metro (MahApps.Metro.Controls dispatcher extensions): written from this
// client's callers.
using System;
using System.Windows.Threading;

namespace MahApps.Metro.Controls
{
    public static class DispatcherObjectExtensions
    {
        /// <summary>
        /// Runs the action on the object's dispatcher, directly when already on its thread.
        /// </summary>
        public static void Invoke(this DispatcherObject dispatcherObject, Action invokeAction)
        {
            if (dispatcherObject.Dispatcher.CheckAccess())
                invokeAction();
            else
                dispatcherObject.Dispatcher.Invoke(invokeAction);
        }
    }
}
