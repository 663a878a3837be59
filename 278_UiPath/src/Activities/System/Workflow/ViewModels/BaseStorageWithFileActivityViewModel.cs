/*
 * Extends the bucket view model with a Path field whose auto-complete suggestions come from the
 * files in the selected bucket. Initialization runs the bucket setup first, then caches the
 * literal bucket name, hooks bucket changes and registers a file data source builder on Path. Each
 * update lets the base refresh the folder, passes that folder to the file builder, and refreshes
 * file suggestions when the bucket changes, using the same flag and deferred-exception handling as
 * the base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    internal class BaseStorageWithFileActivityViewModel : BaseStorageActivityViewModel
    {
        public BaseStorageWithFileActivityViewModel(IDesignServices services) : base(services)
        {
        }

        protected BaseStorageWithFileActivityViewModel()
        {
        }

        /// <summary>
        /// Created in InitializeAsync and reused; updates only change its folder and bucket fields.
        /// </summary>
        private StorageFileDynamicDataSourceBuilder _storageFileDynamicDataSourceBuilder;
        /// <summary>
        /// Last literal bucket name seen; null makes every later update refresh the file list.
        /// </summary>
        protected string _storageBucketName;
        public DesignInArgument<string> Path { get; set; }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            base.InitializeAsync(activityProperties);

            StorageBucketName.TryGetLiteralValue(out object storageBucketName);
            _storageBucketName = (string)storageBucketName;
            // Subscribed here so that clearing the bucket value also clears Path, including the
            // clear done by the base when the folder changes.
            StorageBucketName.PropertyChanged += StorageBucketNamePropertyChangedHandler;

            // Needs _folderPath, which the awaited-or-not base call above has already set
            // synchronously before this line.
            _storageFileDynamicDataSourceBuilder = new StorageFileDynamicDataSourceBuilder(_tokenProvider, Services, _folderPath, _storageBucketName);

            Path.SupportsDynamicDataSourceQuery = true;
            Path.RegisterService<IDynamicDataSourceBuilder>(_storageFileDynamicDataSourceBuilder);

            Path.Widget = new DefaultWidget() { Type = "AutoCompleteForExpression", Metadata = new Dictionary<string, string> { } };

            return ValueTask.CompletedTask;
        }

        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            var viewModelResult = await base.UpdateAsync(propertyName, value);
            // Copied on every update, not just on bucket changes, because the base may have just
            // switched folders.
            _storageFileDynamicDataSourceBuilder._folderPath = _folderPath;

            // Same precedence as the folder check: (literal differs from cache) || (nothing
            // cached). Example: cached "b1", literal "b2" refreshes and fetches files from "b2".
            if (StorageBucketName.TryGetLiteralValue(out object storageBucketNameObject) &&
                _storageBucketName != (string)storageBucketNameObject || _storageBucketName == null)
            {
                var storageBucketName = (string)storageBucketNameObject;
                _storageBucketName = storageBucketName;
                _storageFileDynamicDataSourceBuilder._storageBucketName = storageBucketName;

                Exception shouldThrowException = null;
                try
                {
                    // Null means pending; success sets false, 403 sets true, other HTTP errors
                    // leave null and are not rethrown.
                    _shouldThrowValidationError = null;
                    var dataSource = await _storageFileDynamicDataSourceBuilder.GetDynamicDataSourceAsync("");
                    _shouldThrowValidationError = false;
                    Path.DataSource = dataSource;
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
                    // Deferred so the base update and the Path reset still happen before the
                    // exception propagates.
                    shouldThrowException = ex;
                }

                // Repeats the base update after the flag and data source change; the first result
                // is the one returned.
                await base.UpdateAsync(propertyName, value);

                if (string.Equals(propertyName, "StorageBucketName"))
                {
                    // Files from the previous bucket no longer apply, so Path is cleared only when
                    // the bucket itself was edited.
                    Path.Value = null;
                }
                if (shouldThrowException != null)
                {
                    ExceptionDispatchInfo.Capture(shouldThrowException).Throw();
                }
            }

            return viewModelResult;
        }

        /// <summary>
        /// Fires on any StorageBucketName property change, but only a null value clears Path.
        /// </summary>
        private void StorageBucketNamePropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            if (StorageBucketName.Value == null)
            {
                Path.Value = null;
            }
        }
    }
}
