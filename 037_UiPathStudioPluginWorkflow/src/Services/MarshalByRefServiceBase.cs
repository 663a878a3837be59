/*
 * Base for remotable services: it keeps the remoting lease from expiring and follows the dispose
 * pattern. Derived classes release their own resources in OnDisposing.
 */
using System;
using System.Runtime.Remoting;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public abstract class MarshalByRefServiceBase : MarshalByRefObject, IDisposable
    {
        protected bool _isDisposed;

        public override object InitializeLifetimeService()
        {
            // Contract with remoting that this object is alive indefinitely (lease time can be infinite)
            return null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    //Dispose managed resources
                    OnDisposing();
                }
                // Disconnecting stops remoting calls from reaching this object. It runs on both
                // the explicit path and the finalizer path, while OnDisposing runs only on the
                // explicit path.
                RemotingServices.Disconnect(this);

                _isDisposed = true;
            }
        }

        protected virtual void OnDisposing()
        {
        }

        ~MarshalByRefServiceBase() { this.Dispose(false); }

        public void Dispose()
        {
            TraceUtils.TryTraceAccess(this, "Start");
            this.Dispose(true);
            // After an explicit dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
            TraceUtils.TryTraceAccess(this, "End");
        }
    }
}
