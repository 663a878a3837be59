/*
 * Designer view model shared by Orchestrator-client activities. During initialization it wires the
 * FolderPath property to a dynamic data source builder, an autocomplete widget, a placeholder and
 * an asynchronous validator, and shows ContinueOnError as a nullable boolean. Browsable properties
 * are returned sorted by OrderIndex, so derived view models control the panel layout by assigning
 * OrderIndex values after base initialization. Folder path validation depends only on the
 * _shouldThrowValidationError flag, which this code reads but never changes.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities.Storage;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Core.Activities
{
    internal partial class BaseOrchestratorClientActivityViewModel : DesignPropertiesViewModel
    {
        #region Properties

        /// <summary>
        /// Tri-state flag. Only an explicit true makes ValidateFolderPath fail; false or null let
        /// it pass.
        /// </summary>
        protected bool? _shouldThrowValidationError = false;
        protected Dictionary<string, long?> _folderIdDictionary;
        protected OrchestratorActivitiesClient _orchestrator;
        protected readonly UiPath.Activities.Api.Base.IAccessProvider _tokenProvider;
        protected string _folderPath;
        protected FolderPathDynamicDataSourceBuilder _folderPathDynamicDataSourceBuilder;

        public DesignInArgument<string> FolderPath { get; set; }

        public DesignInArgument<int> TimeoutMS { get; set; }
        public DesignInArgument<bool> ContinueOnError { get; set; }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            base.InitializeAsync(activityProperties);

            // The builder receives the token provider and the design services so FolderPath can
            // offer dynamic suggestions; it is registered on FolderPath just below.
            _folderPathDynamicDataSourceBuilder = new(_tokenProvider, Services);

            FolderPath.SupportsDynamicDataSourceQuery = true;
            FolderPath.RegisterService<IDynamicDataSourceBuilder>(_folderPathDynamicDataSourceBuilder);
            FolderPath.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression",
                Metadata = new Dictionary<string, string>(),
            };
            FolderPath.Placeholder = UiPath_System_Activities.FolderPathPlaceholder;
            // The validator runs asynchronously whenever FolderPath is validated; its outcome
            // comes from the flag, not from the entered value.
            FolderPath.AddAsyncValidator(ValidateFolderPath);

            ContinueOnError.Widget = new DefaultWidget
            {
                Type = "NullableBoolean",
                Metadata = new Dictionary<string, string>(),
            };

            // Returns a completed ValueTask because nothing in this method is awaited.
            return default;
        }

        public override ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync()
        {
            // Sorts by OrderIndex so the numbers derived classes assign decide display order. For
            // example, indices 3, 1, 2 are shown as 1, 2, 3; equal indices keep their existing
            // relative order because OrderBy is stable.
            return new ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>>(
                new ReadOnlyObservableCollection<ReadOnlyDesignProperty>(
                    new ObservableCollection<ReadOnlyDesignProperty>(
                        BrowsableProperties.OrderBy(p => p.OrderIndex)
                        )
                    )
                );
        }

        /// <summary>
        /// Ignores the value it is given. When the flag is true it returns the access-forbidden
        /// message tied to FolderPath, so the error appears on that property; otherwise it returns
        /// success.
        /// </summary>
        protected ValueTask<ValidationResult> ValidateFolderPath(object value)
        {
            if (_shouldThrowValidationError == true)
            {
                return new ValueTask<ValidationResult>(new ValidationResult(
                    UiPath_System_Activities.MissingPermissionsAccessForbidden, new[] { nameof(FolderPath) }));
            }
            return new ValueTask<ValidationResult>(ValidationResult.Success);
        }
        #endregion
    }

    /// <summary>
    /// Generic form that adds only constructors; the service-taking one forwards the design
    /// services to the base class.
    /// </summary>
    internal class BaseOrchestratorClientActivityViewModel<T> : BaseOrchestratorClientActivityViewModel
    {
        protected BaseOrchestratorClientActivityViewModel()
        {
        }

        public BaseOrchestratorClientActivityViewModel(IDesignServices services) : base(services)
        {
            ;
        }
    }
}
