/*
 * Designer view model shared by asset activities, wiring AssetName and CredentialName to one
 * asset-name data source builder. InitializeAsync creates the builder from the literal folder path
 * and the asset filter, then registers it and an autocomplete widget on both properties.
 * UpdateAsync reloads both lists when the folder path changes or is still null, records a
 * Forbidden response as a validation error, and clears both names when FolderPath itself was
 * edited. Other exceptions are held until a second base update has run, then rethrown.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities.Services;
using UiPath.Shared.Contracts;

namespace UiPath.Core.Activities
{
    internal class BaseAssetViewModel : BaseOrchestratorClientActivityViewModel
    {
        public BaseAssetViewModel(IDesignServices services) : base(services)
        {
        }

        protected BaseAssetViewModel()
        {
        }

        /// <summary>
        /// Passed to the builder at creation, so it must be set before InitializeAsync runs.
        /// </summary>
        protected Func<AssetDto, bool> _assetFilter;
        protected AssetNameDynamicDataSourceBuilder _assetNameDynamicDataSourceBuilder;

        public DesignInArgument<string> AssetName { get; set; }

        public DesignInArgument<string> CredentialName { get; set; }

        public override ValueTask InitializeAsync(
            System.Collections.Generic.IEnumerable<DisplayPropertyValue> activityProperties = null)
        {

            base.InitializeAsync(activityProperties);

            FolderPath.TryGetLiteralValue(out object fp);
            // The cast assumes the literal, when present, is a string.
            _folderPath = (string) fp;
            _assetNameDynamicDataSourceBuilder =
                new AssetNameDynamicDataSourceBuilder(_tokenProvider, Services, _folderPath, _assetFilter);

            AssetName.SupportsDynamicDataSourceQuery = true;
            AssetName.RegisterService<IDynamicDataSourceBuilder>(_assetNameDynamicDataSourceBuilder);
            AssetName.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression",
                Metadata = new System.Collections.Generic.Dictionary<string, string> { }
            };

            CredentialName.SupportsDynamicDataSourceQuery = true;
            // The same builder instance serves both properties, so both see one asset list and one
            // folder path.
            CredentialName.RegisterService<IDynamicDataSourceBuilder>(_assetNameDynamicDataSourceBuilder);
            CredentialName.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression",
                Metadata = new System.Collections.Generic.Dictionary<string, string> { }
            };

            return ValueTask.CompletedTask;
        }

        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            var updateViewModelResult = await base.UpdateAsync(propertyName, value);

            FolderPath.TryGetLiteralValue(out object fp);
            var folderPath = (string) fp;
            // A null path makes every update retry the load until a folder is known.
            if (_folderPath != folderPath || _folderPath == null)
            {
                _folderPath = folderPath;
                // The builder reads its FolderPath on each query, so it has to be updated before
                // the reload.
                _assetNameDynamicDataSourceBuilder.FolderPath = _folderPath;
                object exception = null;
                try
                {
                    // Loads the first 100 assets with no search text.
                    var dataSource = await _assetNameDynamicDataSourceBuilder.GetDynamicDataSourceAsync("", 100, 0);

                    _shouldThrowValidationError = false;

                    AssetName.DataSource = dataSource;
                    CredentialName.DataSource = dataSource;
                }
                catch (HttpOperationException ex)
                {
                    // Only Forbidden sets the flag; other HTTP failures leave it as it was and are
                    // not rethrown.
                    if (ex.Response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        _shouldThrowValidationError = true;
                    }
                }
                catch (Exception e)
                {
                    // Kept aside so the second base update and the value reset below still run
                    // before it is rethrown.
                    exception = e;
                }

                // We need this so that the validation errors get propagated to the UI
                await base.UpdateAsync(propertyName, value);

                if (string.Equals(propertyName, nameof(FolderPath)))
                {
                    // Names picked under the old folder may not exist in the new one.
                    this.AssetName.Value = null;
                    this.CredentialName.Value = null;
                }
                if (exception != null)
                    ExceptionDispatchInfo.Capture((Exception)exception).Throw();
            }

            // Returns the result of the first base update, not the second.
            return updateViewModelResult;
        }
    }
}
