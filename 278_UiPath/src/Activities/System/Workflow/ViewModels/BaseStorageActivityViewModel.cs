/*
 * Gives storage-bucket activities a designer view model whose StorageBucketName field offers
 * auto-complete suggestions for the folder named in FolderPath. InitializeAsync caches the literal
 * folder, builds a single bucket data source builder and registers it on StorageBucketName, so it
 * has to run before any UpdateAsync. On each update the cached folder is compared with the current
 * literal value; on a change the builder is pointed at the new folder, suggestions are fetched
 * again and _shouldThrowValidationError records the outcome.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UiPath.Core;
using UiPath.Core.Activities;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;

using Microsoft.Rest;
namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class BaseStorageActivityViewModel : BaseOrchestratorClientActivityViewModel
    {
        public BaseStorageActivityViewModel(IDesignServices services) : base(services)
        {
        }

        protected BaseStorageActivityViewModel()
        {
        }

        /// <summary>
        /// Created once in InitializeAsync; later updates only change its folder, so it stays null
        /// until initialization has run.
        /// </summary>
        private StorageBucketDynamicDataSourceBuilder _storageBucketDynamicDataSourceBuilder;

        public DesignInArgument<string> StorageBucketName { get; set; }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            base.InitializeAsync(activityProperties);
            FolderPath.TryGetLiteralValue(out object folderPath);
            _folderPath = (string)folderPath;

            _storageBucketDynamicDataSourceBuilder = new StorageBucketDynamicDataSourceBuilder(_tokenProvider, Services, _folderPath);

            StorageBucketName.SupportsDynamicDataSourceQuery = true;
            StorageBucketName.RegisterService<IDynamicDataSourceBuilder>(_storageBucketDynamicDataSourceBuilder);

            StorageBucketName.Widget = new DefaultWidget() { Type = "AutoCompleteForExpression", Metadata = new Dictionary<string, string> { } };

            return ValueTask.CompletedTask;
        }

        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            var viewModelResult = await base.UpdateAsync(propertyName, value);

            // && binds before ||, so the refresh also runs whenever nothing is cached, even when
            // no literal can be read. Example: cached "A", literal set to "B" refreshes; set back
            // to "A" skips.
            if (FolderPath.TryGetLiteralValue(out object folderPathObject) && _folderPath != (string)folderPathObject
                || _folderPath == null)
            {
                var folderPath = (string)folderPathObject;
                _folderPath = folderPath;
                _storageBucketDynamicDataSourceBuilder._folderPath = _folderPath;

                Exception shouldThrowException = null;
                try
                {
                    // Null means pending: success sets false, 403 sets true, and any other HTTP
                    // failure leaves null without rethrowing.
                    _shouldThrowValidationError = null;
                    var dataSource = await _storageBucketDynamicDataSourceBuilder.GetDynamicDataSourceAsync("");
                    _shouldThrowValidationError = false;
                    StorageBucketName.DataSource = dataSource;
                }
                catch (HttpOperationException ex)
                {
                    if (ex.Response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        _shouldThrowValidationError = true;
                    }
                }
                catch (Exception ex)
                {
                    // Held back so the second base update and the bucket reset still run before
                    // the error surfaces.
                    shouldThrowException = ex;
                }

                // Runs the base update again after the flag and data source are refreshed; its
                // result is discarded and the first one is returned.
                await base.UpdateAsync(propertyName, value);

                if (string.Equals(propertyName, "FolderPath"))
                {
                    // A new folder makes the chosen bucket stale, so the bucket is cleared, but
                    // only when FolderPath itself was the property edited.
                    StorageBucketName.Value = null;
                }
                if (shouldThrowException != null)
                {
                    // Rethrows the held exception with its original stack trace.
                    ExceptionDispatchInfo.Capture(shouldThrowException).Throw();
                }
            }

            return viewModelResult;
        }
    }
}
