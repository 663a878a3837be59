using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// ViewModel dispatcher.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DesignPropertiesViewModelDispatcher : IViewModelDispatcher
    {
        private readonly IDesignServices _services;

        /// <summary>
        /// Initializes a new instance of <see cref="DesignPropertiesViewModelDispatcher"/>
        /// </summary>
        /// <param name="services"></param>
        public DesignPropertiesViewModelDispatcher(IDesignServices services)
        {
            // Services are used only when Invoke runs. A null here fails at that call.
            _services = services;
        }

        /// <inheritdoc/>       
        public void Invoke(Action mutation)
            => _services.GetService<IViewModelMediatorDispatcher>()?.PostUpdate(() =>
            {
                mutation();
                // Null here means no changed property names are reported for this update.
                return null;
            });
    }

    /// <summary>
    /// ViewModel base dispatcher.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DesignPropertiesViewModelBaseDispatcher : IViewModelBaseDispatcher
    {
        private readonly IDesignServices _services;

        /// <summary>
        /// Initializes a new instance of <see cref="DesignPropertiesViewModelBaseDispatcher"/>
        /// </summary>
        /// <param name="services"></param>
        public DesignPropertiesViewModelBaseDispatcher(IDesignServices services)
        {
            _services = services;
        }

        /// <inheritdoc/>       
        public void Invoke(Func<IReadOnlyList<string>?> mutation)
            => _services.GetService<IViewModelMediatorDispatcher>()?.PostUpdate(() => mutation());
    }
}
