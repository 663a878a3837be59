/*
 * Supplies autocomplete options for PowerPoint properties. GetOptions follows one of two paths. In
 * the first, a type that is a presentation handle or the dummy marker opens the configured
 * presentation and asks a calculator for options. In the second, the AutoCompleteService type
 * resolves a linked data-source expression and then calls GetOptions again with the dummy type.
 * The opened file is used inside a lock and disposed afterwards. The file factory can be injected
 * through the second constructor.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Presentations.PresentationFile;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Shared.Activities.Business;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Activities.Design.Services.Helpers;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal class PowerPointAutoCompleteService : AutoCompleteService
    {
        /// <summary>
        /// Context key under which the caller supplies a function that resolves an expression text
        /// into a data-source object.
        /// </summary>
        internal const string DataSourceResolverFunctionKey = "DataSourceResolverFunction";

        /// <summary>
        /// Serializes file opening across concurrent GetOptions calls on this service instance.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly Func<SimplePresentationFileOptions, IDesignTimeProcessManager, IDesignTimePresentationFile> _fileFactory;

        public PowerPointAutoCompleteService()
        {
            _fileFactory = SimplePresentationFileFactory.Create;
        }

        public PowerPointAutoCompleteService(Func<SimplePresentationFileOptions, IDesignTimeProcessManager, IDesignTimePresentationFile> fileFactory)
        {
            _fileFactory = fileFactory;
        }

        public override bool IsTypeSupported(Type autocompleteType)
        {
            // Accepts any type assignable to IPresentationQuickHandle, plus the two exact marker
            // types used for routing in GetOptions.
            return typeof(IPresentationQuickHandle).IsAssignableFrom(autocompleteType) || autocompleteType == typeof(PresentationDummyType) || autocompleteType == typeof(AutoCompleteService);
        }

        public override IEnumerable<AutoCompleteOption> GetOptions(Type autocompleteType,
            Dictionary<string, object> context, Type targetType, string memberName,
            params object[] memberNameArguments)
        {
            if (autocompleteType == null)
            {
                throw new ArgumentNullException(nameof(autocompleteType));
            }

            if (!IsTypeSupported(autocompleteType))
            {
                throw new NotSupportedException($"Autocomplete type {autocompleteType} is not supported");
            }

            if (autocompleteType == typeof(AutoCompleteService))
            {
                return GetOptionsBasedOnDynamicDataSource(context, targetType);
            }

            // Without extractable presentation options there is no file to open, so no options are
            // offered.
            var hasOptions = PresentationOptionsHelper.TryExtractPresentationOptions(context, out var presentationOptions);
            if (!hasOptions)
            {
                return Enumerable.Empty<AutoCompleteOption>();
            }

            // The file options are marked as shared before the factory opens them.
            presentationOptions.IsSharedFile = true;

            lock (_lockObject)
            {
                using (var presentation =
                    _fileFactory.Invoke(presentationOptions, DesignTimeProcessManager.Instance))
                {
                    // The presentation is disposed when the using block exits, right after
                    // ComputeOptions returns.
                    return ComputeOptions(context, presentation);
                }
            }
        }

        public override bool HasStudioSupport()
        {
            return true;
        }

        /// <summary>
        /// An iterator, so nothing here runs until the result is enumerated. It yields at most one
        /// option, whose children are the options for the resolved data source. Any missing context
        /// entry, dependency, expression or resolved source yields nothing.
        /// </summary>
        private IEnumerable<AutoCompleteOption> GetOptionsBasedOnDynamicDataSource(Dictionary<string, object> context, Type targetType)
        {
            if (!context.TryGetValue("ModelPropertyKey", out var modelPropertyObj) || !(modelPropertyObj is ModelProperty modelProperty))
            {
                yield break;
            }

            // Takes the first property name that this property depends on through the
            // PresentationType dependency. That name identifies the sibling property holding the
            // data-source expression.
            var linkedDataSourceVariableName = modelProperty.GetDependsOnPropertyName("PresentationType").FirstOrDefault();
            if (linkedDataSourceVariableName == null)
            {
                yield break;
            }

            if (!context.TryGetValue(DataSourceResolverFunctionKey, out var fnObj) ||
                !(fnObj is Func<ModelProperty, Type, string, object> linkedItemDataSourceFn))
            {
                yield break;
            }

            if (!ModelItemHelper.TryGetModelPropertyExpression(modelProperty.Parent, linkedDataSourceVariableName, out var expressionText))
            {
                yield break;
            }

            var ds = linkedItemDataSourceFn.Invoke(modelProperty, typeof(IPresentationQuickHandle), expressionText);
            if (ds == null)
            {
                yield break;
            }

            // Writes the resolved source into the caller's context dictionary, so the recursive
            // call below reads it there. The caller also sees the change.
            context[ContextKeys.DataSource] = ds;
            // The dummy type is supported but is not AutoCompleteService, so this call goes down
            // the file-opening path instead of recursing again.
            var options = GetOptions(typeof(PresentationDummyType), context, targetType, null, null);

            yield return new AutoCompleteOption
            {
                Label = expressionText,
                IconBrushUri = PresentationsIconsMapper.GetIconFor(PresentationNamedItemType.Slide),
                Children = options,
                ExpressionType = typeof(AutoCompleteService)
            };
        }

        /// <summary>
        /// Picks a calculator for the requested model property and the opened presentation. A
        /// missing or non-ModelProperty context entry yields no options.
        /// </summary>
        private IEnumerable<AutoCompleteOption> ComputeOptions(Dictionary<string, object> context, IDesignTimePresentationFile presentation)
        {
            if (!context.TryGetValue("ModelPropertyKey", out var modelPropertyObj) || !(modelPropertyObj is ModelProperty modelProperty))
            {
                return Enumerable.Empty<AutoCompleteOption>();
            }

            var options = AutoCompleteOptionCalculator.OptionsCalculatorFactory.GetCalculator(modelProperty, presentation).GetOptions();
            return options;
        }
    }
}
