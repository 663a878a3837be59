/*
 * Binds one designer properties view model and its referenced assemblies to the typed data table
 * service, so callers pass only the columns. Each call wraps those columns with the stored view
 * model and assemblies into one request and awaits the service. The Factory delegate takes only
 * the view model and assemblies, leaving the service to be supplied by whatever resolves it.
 */
using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Models;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable
{
    internal class DesignerTypedDataTableService : IDesignerTypedDataTableService
    {
        private readonly IDesignerPropertiesViewModel _viewModel;
        private readonly ITypedDataTableService _typedDataTableService;
        private readonly IReadOnlyCollection<Assembly> _referencedAssemblies;
        
        public DesignerTypedDataTableService(
            IDesignerPropertiesViewModel viewModel, 
            ITypedDataTableService typedDataTableService, 
            IReadOnlyCollection<Assembly> referencedAssemblies)
        {
            // The view model and assemblies are checked for null here, but the typed data table
            // service is stored without a check.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _referencedAssemblies = referencedAssemblies ?? throw new ArgumentNullException(nameof(referencedAssemblies));
            _typedDataTableService = typedDataTableService;
        }
        
        /// <summary>
        /// Builds the same request as UseTypedDataTableAsync; the only difference is which service
        /// method receives it.
        /// </summary>
        public async ValueTask UseTypedDataRowAsync(IReadOnlyList<DataColumn> columns)
        {
            await _typedDataTableService.UseTypedDataRowAsync(new UseTypedDataTableForActivityRequest
            {
                Columns = columns,
                ViewModel = _viewModel,
                ReferencedAssemblies = _referencedAssemblies,
            });
        }

        public async ValueTask UseTypedDataTableAsync(IReadOnlyList<DataColumn> columns)
        {
            await _typedDataTableService.UseTypedDataTableAsync(new UseTypedDataTableForActivityRequest
            {
                Columns = columns,
                ViewModel = _viewModel,
                ReferencedAssemblies = _referencedAssemblies,
            });
        }

        /// <summary>
        /// Matches the constructor without the typed data table service parameter.
        /// </summary>
        public delegate IDesignerTypedDataTableService Factory(
            IDesignerPropertiesViewModel viewModel, 
            IReadOnlyCollection<Assembly> referencedAssemblies);
    }
}
