/*
 * Forwards find-reference requests for activities, variables and arguments to a proxy supplied
 * through Connect. Until a proxy is connected, IsAvailable reports false and every Find call does
 * nothing.
 */
using UiPath.Studio.Plugin.Workflow.FindReferences.Interfaces;
using UiPath.Studio.Plugin.Workflow.FindReferences.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.FindReferences
{
    public class FindReferencesService : MarshalByRefServiceBase, IFindReferencesService, IDuplexService<IFindReferencesServiceProxy>
    {
        /// <summary>
        /// Null until Connect is called, and replaced by each later Connect, so the last connected
        /// proxy receives all requests.
        /// </summary>
        private IFindReferencesServiceProxy _proxy;

        #region Public properties

        /// <inheritdoc />
        public bool IsAvailable => _proxy?.IsAvailable ?? false;

        #endregion

        /// <inheritdoc />
        public void Connect(IFindReferencesServiceProxy proxy)
        {
            _proxy = proxy;
        }

        /// <inheritdoc />
        public void FindActivityReferences(ActivityModel model)
        {
            // The null-conditional call silently drops the request when no proxy is connected, so
            // callers get no error either way.
            _proxy?.FindActivityReferences(model);
        }

        /// <inheritdoc />
        public void FindVariableReferences(SearchableVariableModel model)
        {
            _proxy?.FindVariableReferences(model);
        }

        /// <inheritdoc />
        public void FindArgumentReferences(SearchableArgumentModel model)
        {
            _proxy?.FindArgumentReferences(model);
        }
    }
}
