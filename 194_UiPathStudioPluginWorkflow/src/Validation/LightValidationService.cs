/*
 * Runs a reduced validation pass over a DynamicActivity through types and a method that are looked
 * up by name in the System.Activities assembly. The constructor resolves
 * ActivityUtilities.CacheRootMetadata and builds one options object and one location reference
 * environment, and every call reuses all three. GetErrorsAsync invokes that method with the
 * activity, reads the validation errors back from the argument array and turns each into an
 * ErrorSource tied to the file path. An exception is reported as a single ErrorSource and is not
 * rethrown.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xaml;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Workflow.Shared.Utilities;
using UiPath.Shared;
using ValidationSettings = System.Activities.Validation.ValidationSettings;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    /// <summary>
    /// Service for light validation.(see <see cref="ActivityValidationServices.Validate(Activity, ValidationSettings, ActivityLocationReferenceEnvironment)"/> and <see cref="ProcessActivityTreeOptions.GetValidationOptions(ValidationSettings)"/>
    /// </summary>
    internal class LightValidationService : ILightValidationService
    {
        #region Constructors 

        public LightValidationService()
        {
            // GetTypes returns internal types as well as public ones, which is what lets the name
            // lookups below find their targets.
            var allTypes = typeof(WorkflowInspectionServices).Assembly.GetTypes();

            var actUtilsType = allTypes.FirstOrDefault(t => t.Name == "ActivityUtilities");
            _cacheRootMetadataInvoker = actUtilsType.GetMethod("CacheRootMetadata", BindingFlags.Static | BindingFlags.Public);

            var lightValidationEnvType = allTypes.FirstOrDefault(t => t.Name == "ActivityLocationReferenceEnvironment");
            var procActTreeOptionsType = allTypes.FirstOrDefault(t => t.Name == "ProcessActivityTreeOptions");
            var validationOptionsGetter = procActTreeOptionsType.GetMethod("GetValidationOptions", BindingFlags.Static | BindingFlags.Public);

            // Setting SkipValidatingRootConfiguration keeps the root activity's own configuration
            // out of this pass; the resulting options are computed once and kept for all calls.
            var lightValidationSettings = new ValidationSettings { SkipValidatingRootConfiguration = true };
            _lightValidationOptions = validationOptionsGetter.Invoke(null, new object[] { lightValidationSettings });
            _lightValidationEnvironment = Activator.CreateInstance(lightValidationEnvType);
        }
        #endregion

        #region Public methods

        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<ErrorSource>> GetErrorsAsync(DynamicActivity dynamicActivity, string filePath)
        {
            var errors = new List<ErrorSource>();
            IList<ValidationError> validationErrors = new List<ValidationError>();

            // Slot 4 carries the error list; reflection copies ref or out values back into this
            // array, so the list must be read from the array after the call.
            var parameters = new object[] { dynamicActivity, _lightValidationEnvironment, _lightValidationOptions, null, validationErrors };

            try
            {
                await new MetadataUtils(new[] { typeof(XamlObjectWriterException) }, null).ExecuteWithMetadataStoreExceptionRetry(() =>
                {
                    _cacheRootMetadataInvoker.Invoke(null, parameters);
                    // Read from the array instead of reusing the local, because the invoked method
                    // may have stored a different list there.
                    validationErrors = parameters[4] as IList<ValidationError>;
                    if (validationErrors == null)
                    {
                        // A null list leaves errors empty, so the caller gets an empty collection.
                        return;
                    }
                    errors.AddRange(validationErrors.Select(validationError => ErrorSourceFactory.CreateErrorSource(validationError, filePath)));
                }, true, 5, 1000);
                return errors;
            }
            catch (Exception e)
            {
                // Exceptions thrown inside a method called by MethodInfo.Invoke arrive wrapped in
                // TargetInvocationException, so the inner exception holds the real cause; other
                // exceptions are used as they are.
                var innerException = e.InnerException ?? e;
                innerException.Trace();
                errors.Add(ErrorSourceFactory.CreateErrorSource(innerException, filePath));
                return errors;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Resolved once in the constructor and invoked as a static method, hence the null target
        /// in Invoke.
        /// </summary>
        private readonly MethodInfo _cacheRootMetadataInvoker;
        /// <summary>
        /// Its type is only reachable by reflection, so it is held as object and passed through
        /// unchanged.
        /// </summary>
        private readonly object _lightValidationOptions;
        private readonly object _lightValidationEnvironment;
        #endregion
    }
}
