/*
 * Checks that objects across the local library source and every package source have unique
 * references and unique ids, and reports each clash to the errors service. Local objects are
 * loaded first into two dictionaries, one keyed by reference and one by id. Package objects are
 * then checked against those maps in package order, and the first object seen for a key is kept. A
 * failure while loading any source is reported with that source's folder and then rethrown. The
 * result is invalid when at least one duplicate was found.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.Validation
{
    public sealed class ObjectBrowserValidator : IValidator
    {
        private readonly IObjectBrowserShellService _objectBrowserShellService;

        private readonly IErrorsService _errorsService;

        public ObjectBrowserValidator(IObjectBrowserShellService objectBrowserShellService, IErrorsService errorsService)
        {
            _objectBrowserShellService = objectBrowserShellService;
            _errorsService = errorsService;
        }

        /// <summary>
        /// Runs only for heavy validation and only when the shell service reports support.
        /// </summary>
        public bool CanValidate(ValidationSettings validationSettings) =>
            validationSettings.IsHeavyValidation && _objectBrowserShellService.IsSupported();

        /// <summary>
        /// Pairs an object with the source it came from, so a duplicate message can name both
        /// sources.
        /// </summary>
        private sealed class ObjectToSource
        {
            public ObjectModel Object;
            public LibrarySourceModel Source;
        }

        public async Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
        {
            // An unsupported shell counts as valid, and no source is loaded.
            if (!_objectBrowserShellService.IsSupported())
            {
                return new ItemValidationResult(true);
            }

            var packages = _objectBrowserShellService.GetPackageSources();
            var local = _objectBrowserShellService.GetLocalSource();

            // Both maps keep the first object seen per key; because local objects go in first, a
            // clash is always reported against the local copy when one exists.
            var visitedRefs = new Dictionary<string, ObjectToSource>();
            var visitedIds = new Dictionary<string, ObjectToSource>();

            try
            {
                foreach (var model in await _objectBrowserShellService.GetObjectsRecursiveAsync(local))
                {
                    var objectToSource = new ObjectToSource()
                    {
                        Object = model,
                        Source = local,
                    };
                    // A reference or id repeated within the local source makes Add throw, which
                    // the catch below reports under the local folder and rethrows.
                    visitedRefs.Add(model.Reference, objectToSource);
                    visitedIds.Add(model.Id, objectToSource);
                }
            }
            catch (Exception e)
            {
                _errorsService.AddError(CreateErrorSourceFromException(local, e));

                throw;
            }

            var errors = new List<string>();

            // Tracks the package being loaded so the catch can name its folder; it is still null
            // if enumerating the packages fails before the first one, and the folder is then
            // reported as null.
            LibrarySourceModel currentPackage = null;

            try
            {
                foreach (var package in packages)
                {
                    currentPackage = package;

                    foreach (var model in await _objectBrowserShellService.GetObjectsRecursiveAsync(package))
                    {
                        var current = new ObjectToSource() { Object = model, Source = package };

                        // One object can add two messages: a package object whose reference and id
                        // both match earlier objects adds one error per map.
                        if (visitedRefs.TryGetValue(model.Reference, out var visited))
                        {
                            errors.Add(FormatError(current, visited));
                        }
                        else
                        {
                            // Only unseen keys are stored, so a third copy is compared with the
                            // first, not the second.
                            visitedRefs.Add(model.Reference, current);
                        }

                        if (visitedIds.TryGetValue(model.Id, out var visited2))
                        {
                            errors.Add(FormatError(current, visited2));
                        }
                        else
                        {
                            visitedIds.Add(model.Id, current);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _errorsService.AddError(CreateErrorSourceFromException(currentPackage, e));

                throw;
            }

            // Duplicates are reported only after every source has loaded, so a load failure
            // reports none of them.
            foreach (var error in errors)
            {
                _errorsService.AddError(new ErrorSource(
                        error,
                        LocalizationResources.Resources.Validation_DuplicationError_RuleId,
                        LocalizationResources.Resources.Validation_DuplicationError_Category
                    ));
            }

            return errors.Count > 0 ? new ItemValidationResult(false) : new ItemValidationResult(true);
        }

        /// <summary>
        /// Pairs the duplication rule id with the exception category and message, and adds the
        /// source folder when a source is known.
        /// </summary>
        private ErrorSource CreateErrorSourceFromException(LibrarySourceModel package, Exception ex)
        {
            return new ErrorSource(
                LocalizationResources.Resources.Validation_Exception_Message + " " + ex.Message,
                LocalizationResources.Resources.Validation_DuplicationError_RuleId,
                LocalizationResources.Resources.Validation_Exception_Category,
                package?.FolderPath
            );
        }

        /// <summary>
        /// The type label comes from the first object only: "Screen" selects the screen name,
        /// anything else the element name, and both halves of the message reuse that label.
        /// </summary>
        private static string FormatError(ObjectToSource first, ObjectToSource second)
        {
            var typeName = LocalizationResources.Resources.ElementDisplayName;
            if (first.Object.Type == "Screen")
            {
                typeName = LocalizationResources.Resources.ScreenDisplayName;
            }

            return string.Format(LocalizationResources.Resources.Validation_Duplication_Message, typeName, first.Object.Name, first.Source.DisplayName, typeName, second.Object.Name, second.Source.DisplayName);
        }
    }
}
