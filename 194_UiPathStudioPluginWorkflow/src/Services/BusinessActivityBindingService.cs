/*
 * Finds the expression provider registered for a context and uses it to build binding expressions
 * and previews. Every public method except GetBindingContextFor calls
 * FindBindingExpressionServiceOrThrow, which takes the first provider the expression service
 * offers for the context and throws RecoverableException when there is none. GetBindingExpression
 * fills a missing type from the first registered workbook provider before it generates anything.
 * The enumerating methods keep only expressions whose preview is not null.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Provider designed for retrieving expression results and previews.
    /// </summary>
    internal class BusinessActivityBindingService : IActivityBindingService
    {
        /// <summary>
        /// Source both of the per-context binding providers and of the workbook provider.
        /// </summary>
        private readonly IExpressionService _expressionService;

        public BusinessActivityBindingService(IExpressionService expressionService)
        {
            _expressionService = expressionService ?? throw new ArgumentNullException(nameof(expressionService));
        }

        /// <summary>
        /// A null type is replaced by the workbook provider's ExcelValueType when one is
        /// registered.
        /// </summary>
        public ExpressionProviderResult GetBindingExpression(ExpressionContext expressionContext, Type type, string bindingName, ExpressionDirection direction)
        {
            if (type == null)
            {
                // Try to get the ExcelValueType from the registered Excel expression provider.
                // In case of having type null, the signature is TryGenerateRawExpression, meaning return any excel valid expression.
                // If there is no registered expression provider, we trace a warning and directly return the result.
                var excelExpressionProvider = _expressionService.GetProviders<WorkbookService>().FirstOrDefault();
                // Without a workbook provider only a warning is traced, and type stays null when
                // it reaches GenerateRawExpression.
                if (excelExpressionProvider == null)
                {
                    Trace.TraceWarning(nameof(BusinessActivityBindingService) + " - " + "Workbook Service not registered. Please check the UiPath.Excel package version");
                }
                else
                {
                    type = excelExpressionProvider.ExcelValueType;
                }
            }

            // The provider lookup comes after the type step, so a missing binding provider throws
            // even when the type was resolved.
            var bindingService = FindBindingExpressionServiceOrThrow(expressionContext);
            var result = bindingService.GenerateRawExpression(expressionContext, type, bindingName, direction);
            return result;
        }

        public ExpressionPreview GetBindingPreview(ExpressionContext container, UiPathExpression bindingExpression)
        {
            var bindingService = FindBindingExpressionServiceOrThrow(container);
            var preview = bindingService.GetPreviewFor(bindingExpression);
            return preview;
        }

        /// <summary>
        /// Because this is an iterator, the provider lookup and its exception happen when
        /// enumeration starts, not when the method is called.
        /// </summary>
        public IEnumerable<ExpressionWithPreview> GetAllBindingExpressions(ExpressionContext container)
        {
            var bindingService = FindBindingExpressionServiceOrThrow(container);
            // Duplicates are removed with UiPathExpressionEqualityComparer, and Distinct keeps the
            // first occurrence of each.
            foreach (var uipathExpression in container.GetAllExpressions().Distinct(new UiPathExpressionEqualityComparer()))
            {
                var preview = bindingService.GetPreviewFor(uipathExpression);
                if (preview != null)
                {
                    yield return new ExpressionWithPreview
                    {
                        Expression = uipathExpression,
                        ExpressionPreview = preview
                    };
                }
            }
        }

        /// <summary>
        /// Also deferred until enumeration. There is no de-duplication here, so the same expression
        /// found on two model items gives two definitions.
        /// </summary>
        public IEnumerable<BindingDefinition> GetAllBindingDefinitions(ModelItemExpressionContext container)
        {
            var bindingService = FindBindingExpressionServiceOrThrow(container);
            foreach (var expressionWithModelItem in container.GetAllOutExpressionsAndSourceModelItems())
            {
                var preview = bindingService.GetPreviewFor(expressionWithModelItem.Expression);
                if (preview != null)
                {
                    yield return new BindingDefinition
                    {
                        Expression = expressionWithModelItem.Expression,
                        ExpressionPreview = preview,
                        SourceModelItem = expressionWithModelItem.SourceModelItem
                    };
                }
            }
        }

        /// <summary>
        /// Needs no provider lookup; the context is built over the activity with the same
        /// expression service.
        /// </summary>
        public ModelItemExpressionContext GetBindingContextFor(ModelItem activity)
        {
            var result = new TokenizableOutArgumentExpressionContext(activity, _expressionService);
            return result;
        }

        /// <summary>
        /// Only the first provider for the context is used, even when several are registered.
        /// </summary>
        private ExpressionProvider FindBindingExpressionServiceOrThrow(ExpressionContext container)
        {
            var bindingService = _expressionService.GetExpressionProvidersFor(container).FirstOrDefault();
            if (bindingService == null)
            {
                throw new RecoverableException(nameof(BusinessActivityBindingService) + " - " + "Binding ExpressionService not registered. Please check the UiPath.System version");
            }

            return bindingService;
        }
    }
}
