using System;
using System.Activities;
using UiPath.Api;
using UiPath.Robot.Activities.Api;

namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// Calls into the executor runtime only when the runtime is there and offers the named feature
    /// (none named: any runtime); a call that fails gives the default.
    /// </summary>
    internal class RuntimeContract
    {
        private readonly IExecutorRuntime _runtime;
        private readonly string _featureName;

        public RuntimeContract(IExecutorRuntime runtime, string featureName = null)
        {
            _runtime = runtime;
            _featureName = featureName;
        }

        /// <summary>The executor runtime that the activity's context has as an extension.</summary>
        public RuntimeContract(ActivityContext context, string featureName = null)
            : this(context?.GetExtension<IExecutorRuntime>(), featureName)
        {
        }

        public bool IsAvailable => _runtime != null && (_featureName == null || (_runtime as IHasFeature)?.HasFeature(_featureName) == true);

        /// <summary>The same runtime, asking for another feature.</summary>
        public RuntimeContract With(string featureName) => new RuntimeContract(_runtime, featureName);

        public T TryInvoke<T>(Func<RuntimeContract, T> call)
        {
            if (!IsAvailable)
                return default;
            try
            {
                return call(this);
            }
            catch
            {
                return default;
            }
        }

        public bool TryInvoke(Action<RuntimeContract> call)
        {
            return TryInvoke(c =>
            {
                call(c);
                return true;
            });
        }

        /// <summary>The runtime's running job, without the feature check.</summary>
        public IRunningJobInformationProvider UnSafe() => _runtime as IRunningJobInformationProvider;
    }
}
