/*
 * Connects the designer's external expression tool protocol to an Excel add-in so the user can
 * point at cells, ranges, charts or pivot tables in a live workbook. Create checks that the target
 * type is Excel-compatible and obtains the add-in wrapper through a factory. On every failure path
 * it quits and disposes the workbook wrapper before returning null or throwing. OpenSession sends
 * an indication request and returns the add-in's session id. GetSelection is then polled and turns
 * each add-in reply into a string dictionary keyed by the constants below. Quit decides whether to
 * minimize Excel again. Every request is JSON: the payload is serialized into the Body of a
 * Request envelope stamped with ContractVersion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;

using JetBrains.Annotations;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Shared.Activities.Design.Utils;

namespace UiPath.Excel.Activities.Design.Business
{
    /// <summary>
    ///     Represents an Expression Tool that selects Excel Expressions.
    /// </summary>
    internal sealed class ExcelExpressionTool : ExternalExpressionTool
    {
        /// <summary>
        ///     Response key for the GetSelection method for status.
        /// </summary>
        public const string ResponseStatusKey = "ResponseStatus";

        /// <summary>
        ///     Response key for the GetSelection method for value.
        /// </summary>
        public const string ResponseValueKey = "ResponseValue";

        /// <summary>
        ///     Response key for the GetSelection method for value type.
        /// </summary>
        public const string ResponseValueTypeKey = "ResponseValueType";

        /// <summary>
        ///     Response key for the GetSelection method for HResult in case of COM exception.
        /// </summary>
        public const string ResponseHResult = "HResult";

        /// <summary>
        /// Contains the current version of the add-in empty: "Major":0,"Minor":0,"Patch":0,"Build":0 for major version 1 it should be "Major":1,"Minor":0,"Patch":0,"Build":0.
        /// </summary>
        internal static readonly SemanticVersion ContractVersion = new SemanticVersion { Major = 1, Minor = 0, Patch = 0 };

        /// <summary>
        /// Assigned only by the object initializer in Create, never by the constructor. Because the
        /// constructor is private and Create checks for null first, tools built here always have
        /// it.
        /// </summary>
        private IExcelAddInWrapper _excelAddinWrapper;
        private readonly IDesignTimeExcelWrapper _designTimeExcelWrapper;
        private readonly Type _targetType;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IExcelAddInExpressionBuilder _excelExpressionBuilder;
        /// <summary>
        /// Converts the selection expression found in Context back into an ExcelNamedItem when
        /// building an indication scope.
        /// </summary>
        private readonly IExcelExpressionTranslator _expressionTranslator;

        /// <summary>
        /// Represents The Context Property of this Expression Tool.
        /// </summary>
        public Dictionary<string, object> Context
        {
            // Read by OpenSession. When it is null, no indication scope is sent.
            get;

            [UsedImplicitly]
            set;
        }

        /// <summary>
        /// Represents The Autocomplete Type property of this Expression Tool.
        /// </summary>
        public Type AutoCompleteType { get; set; }

        /// <summary>
        /// Session id key.
        /// </summary>
        public const string SessionIdKey = "SessionId";

        /// <summary>
        /// These values are stored under ResponseStatusKey in GetSelection's results.
        /// </summary>
        private const string ResponseReady = "Ready";
        private const string ResponseNotReady = "NotReady";
        private const string ResponseError = "Error";
        internal const string ResponseCancel = "Cancel";
        private const string ResponseWrongSession = "WrongSession";
        public const string IsAbsoluteKey = "IsAbsolute";

        private bool _disposed;
        /// <summary>
        /// Captured in OpenSession and read in Quit, so Excel can be minimized again after the
        /// session.
        /// </summary>
        private bool _wasWindowMinimized;

        /// <summary>
        ///     Constructor which takes an Excel WorkbookApplication.
        /// </summary>
        /// <param name="designTimeExcelWrapper">Excel WorkbookApplication to use</param>
        /// <param name="targetType">Argument target type</param>
        /// <param name="jsonSerializer">Json Serializer contract.</param>
        /// <param name="expressionBuilder">Expression builder to create final expression.</param>
        /// <param name="expressionTranslator"></param>
        private ExcelExpressionTool(
            IDesignTimeExcelWrapper designTimeExcelWrapper,
            Type targetType,
            IJsonSerializer jsonSerializer,
            IExcelAddInExpressionBuilder expressionBuilder,
            IExcelExpressionTranslator expressionTranslator)
        {
            // Every dependency except targetType is null-checked here; targetType has already
            // passed Create's compatibility check.
            _designTimeExcelWrapper = designTimeExcelWrapper ?? throw new ArgumentNullException(nameof(designTimeExcelWrapper));
            _jsonSerializer = jsonSerializer ?? throw new ArgumentNullException(nameof(jsonSerializer));
            _excelExpressionBuilder = expressionBuilder ?? throw new ArgumentNullException(nameof(expressionBuilder));
            _expressionTranslator = expressionTranslator ?? throw new ArgumentNullException(nameof(expressionTranslator));

            _targetType = targetType;
        }

        /// <summary>
        ///     Opens a session with the tool. Called when clicking on the ... button.
        /// </summary>
        /// <param name="sessionData"></param>
        /// <returns>The session identifier</returns>
        public override string OpenSession(Dictionary<string, string> sessionData)
        {
            if (sessionData is null)
            {
                throw new ArgumentNullException(nameof(sessionData));
            }

            // This can throw ExcelExpressionToolException before the add-in is contacted, when a
            // column-type autocomplete has no usable selection expression in Context.
            IndicationScope indicationScope = BuildIndicationScopeIfAny(Context, AutoCompleteType);

            IndicationRequest request = new IndicationRequest
            {
                Mode = GetSelectionMode(),
                WorkbookFullName = _designTimeExcelWrapper.FullName,
                IndicationScope = indicationScope,
                IsDynamicSheet = ExcelTypeHelper.IsSheetType(AutoCompleteType),
            };

            // The add-in's reply body is expected to deserialize to a SessionToken carrying the id
            // that later GetSelection calls send back.
            var rawResponse = _excelAddinWrapper.EnterSelectionMode(BuildRequest(request));
            var sessionData2 = _jsonSerializer.Deserialize<SessionToken>(rawResponse.Body);

            // Read before ActivateWindow, so Quit knows the window state the user had before the
            // session.
            _wasWindowMinimized = _designTimeExcelWrapper.IsWindowMinimized();
            _designTimeExcelWrapper.ActivateWindow();

            return sessionData2.SessionId;
        }

        /// <summary>
        /// Always return true because the add-in can handle no/wrong sessions.
        /// </summary>
        /// <param name="sessionId"></param>
        public override bool Ping(string sessionId)
        {
            return true;
        }

        /// <summary>
        ///     Gets the selection made after OpenSession. Called in a loop until the session ends (or it fails). Use Thread.Sleep
        /// here to limit the call frequency.
        /// </summary>
        /// <param name="sessionId">The session identifier</param>
        /// <returns>Result of the current session. If the session should continue or not.</returns>
        public override Dictionary<string, string> GetSelection(string sessionId)
        {
            // Every response starts with the session id. The catch blocks clear the dictionary, so
            // error and wrong-session replies carry no SessionId.
            Dictionary<string, string> toolResponse = new Dictionary<string, string> { { SessionIdKey, sessionId } };

            try
            {
                var rawResponse = _excelAddinWrapper.GetSelection(BuildRequest(sessionId));
                var sessionData = _jsonSerializer.Deserialize<SelectionResponse>(rawResponse.Body);

                // A body that deserializes to null is reported as Error, with the raw body
                // appended for diagnosis.
                if (sessionData is null)
                {
                    toolResponse.Add(ResponseStatusKey, ResponseError);
                    toolResponse.Add(ResponseValueKey, "Invalid Excel AddIn response: " + rawResponse.Body);
                    return toolResponse;
                }

                switch (sessionData.Status)
                {
                    case SelectionStatus.Ready:
                        toolResponse.Add(ResponseStatusKey, ResponseReady);
                        // expressionType can be null, in which case the value-type entry holds
                        // null.
                        string expression = BuildExpression(sessionData, out var expressionType);
                        toolResponse.Add(ResponseValueKey, expression);
                        toolResponse.Add(ResponseValueTypeKey, expressionType?.AssemblyQualifiedName);

                        // For column-name autocomplete types, IsAbsoluteKey is added with an empty
                        // value. Only its presence matters.
                        if (ExcelTypeHelper.IsColumnNameType(AutoCompleteType))
                        {
                            toolResponse.Add(IsAbsoluteKey, string.Empty);
                        }
                        break;
                    case SelectionStatus.Cancel:
                        toolResponse.Add(ResponseStatusKey, ResponseCancel);
                        break;
                    case SelectionStatus.NotReady:
                        toolResponse.Add(ResponseStatusKey, ResponseNotReady);
                        break;
                    // Any other status leaves the response with just SessionId and no status key.
                    default:
                        break;
                }
            }
            catch (ExcelExpressionWrongSessionException)
            {
                toolResponse.Clear();
                toolResponse.Add(ResponseStatusKey, ResponseWrongSession);
            }
            catch (ExcelExpressionToolException ex)
            {
                toolResponse.Clear();
                // The HResult entry is added only when the inner exception is a COMException. It
                // is written as a signed decimal string.
                var rawResponse = ex?.InnerException as COMException;
                if (rawResponse is not null)
                {
                    toolResponse.Add(ResponseHResult, rawResponse.HResult.ToString());
                }

                toolResponse.Add(ResponseStatusKey, ResponseError);
                toolResponse.Add(ResponseValueKey, "Invalid Excel AddIn response: " + ex.ToString());
            }
            catch (Exception ex)
            {
                toolResponse.Clear();
                toolResponse.Add(ResponseStatusKey, ResponseError);
                toolResponse.Add(ResponseValueKey, "Invalid Excel AddIn response: " + ex.ToString());
            }
            return toolResponse;
        }

        public override void Quit()
        {
            // && binds tighter than ||, so Excel is minimized if it was minimized before the
            // session, or if the designer's main window rectangle is found and Excel's window
            // intersects it.
            bool shouldMinimize =
                _wasWindowMinimized ||
                WindowHelper.FindMainWindowRect() is { } mainWindowRect &&
                _designTimeExcelWrapper.IntersectsMainWindow(mainWindowRect);

            if (shouldMinimize)
            {
                _designTimeExcelWrapper.MinimizeWindow();
            }
        }

        /// <summary>
        /// The payload is serialized twice: first into the Body string, then the whole envelope.
        /// The add-in therefore receives JSON text nested inside JSON.
        /// </summary>
        private string BuildRequest<T>(T context)
        {
            var request = new Request
            {
                ClientVersion = ContractVersion,
                Body = _jsonSerializer.Serialize(context),
            };

            return _jsonSerializer.Serialize(request);
        }

        /// <summary>
        /// This polling variant carries only the session id and the version, with no Body.
        /// </summary>
        private string BuildRequest(string sessionId)
        {
            var request = new Request
            {
                ClientVersion = ContractVersion,
                SessionId = sessionId,
            };

            return _jsonSerializer.Serialize(request);
        }

        /// <summary>
        /// Static factory method
        /// </summary>
        /// <param name="workbookApplication"></param>
        /// <param name="targetType"></param>
        /// <param name="jsonSerializer"></param>
        /// <param name="expressionBuilder"></param>
        /// <param name="expressionTranslator"></param>
        /// <param name="_addInFactory"></param>
        /// <returns></returns>
        [CanBeNull]
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Not ready to commit to refactor yet")]
        public static ExcelExpressionTool Create(
            IDesignTimeExcelWrapper workbookApplication,
            Type targetType,
            IJsonSerializer jsonSerializer,
            IExcelAddInExpressionBuilder expressionBuilder,
            IExcelExpressionTranslator expressionTranslator,
            Func<IDesignTimeExcelWrapper, IJsonSerializer, IExcelAddInWrapper> _addInFactory)
        {
            // An incompatible type disposes the workbook wrapper before throwing, so the caller
            // must not reuse the wrapper after this exception.
            if (!ExcelTypesCompatibilityRules.IsTypeCompatibleWithExcel(targetType))
            {
                QuitAndDisposeWorkbookApplication(workbookApplication);
                throw new ArgumentException(string.Format(Design.Properties.UiPath_Excel_Activities_Design.ExcelExpressionToolTypeIncompatibleWithExcel,
                    targetType));
            }

            IExcelAddInWrapper excelAddinWrapper = null;

            try
            {
                // An ExcelException from the factory is a soft failure and returns null. Any other
                // exception is rethrown wrapped in ExcelExpressionToolException with the
                // connect-failure message, keeping the original as InnerException.
                excelAddinWrapper = _addInFactory(workbookApplication, jsonSerializer);
            }
            catch (ExcelException ex)
            {
                Trace.TraceError(ex.ToString());
                QuitAndDisposeWorkbookApplication(workbookApplication);
                return null;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                QuitAndDisposeWorkbookApplication(workbookApplication);
                throw new ExcelExpressionToolException(Design.Properties.UiPath_Excel_Activities_Design.ExcelExpressionToolFailedToConnect, ex);
            }

            // A factory that returns null is handled like an ExcelException: the workbook is
            // cleaned up and null is returned.
            if (excelAddinWrapper is null)
            {
                QuitAndDisposeWorkbookApplication(workbookApplication);
                return null;
            }

            // From here the tool owns both wrappers, and Dispose releases them.
            var excelExpressionTool = new ExcelExpressionTool(
                workbookApplication,
                targetType,
                jsonSerializer,
                expressionBuilder,
                expressionTranslator)
            {
                _excelAddinWrapper = excelAddinWrapper
            };

            return excelExpressionTool;
        }

        private static void QuitAndDisposeWorkbookApplication(IDesignTimeExcelWrapper workbookApplication)
        {
            // Excel is quit before disposal, so the quit call still has a live wrapper.
            workbookApplication.QuitIfINewInstance();
            workbookApplication.Dispose();
        }

        private IndicationMode GetSelectionMode()
        {
            // The checks run in order and the first match wins. ExcelValue-compatible targets pick
            // Column or Cell depending on the autocomplete type. IChartRef and IPivotTableRef
            // targets map to their own modes. Everything else falls back to Range.
            if (ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(ExcelValue)))
            {
                return ExcelTypeHelper.IsColumnType(AutoCompleteType)
                    ? IndicationMode.Column
                    : IndicationMode.Cell;
            }

            if (typeof(IChartRef).IsAssignableFrom(_targetType))
            {
                return IndicationMode.Chart;
            }

            if (typeof(IPivotTableRef).IsAssignableFrom(_targetType))
            {
                return IndicationMode.PivotTable;
            }

            return IndicationMode.Range;
        }

        private string BuildExpression(SelectionResponse selectionResponse, out Type expressionType)
        {
            // This is an exact type comparison, so other ISheetRef implementations go through the
            // general builder path below.
            if (_targetType == typeof(ISheetRef) ||
                _targetType == typeof(WorksheetQuickHandle))
            {
                expressionType = typeof(WorksheetQuickHandle);
                // BuildAndReset clears the builder state, so the same builder can serve the next
                // poll.
                return _excelExpressionBuilder.Sheet(selectionResponse.Sheet).BuildAndReset();
            }

            return _excelExpressionBuilder.BuildAndReset(selectionResponse, AutoCompleteType, out expressionType);
        }

        private IndicationScope BuildIndicationScopeIfAny([CanBeNull] Dictionary<string, object> context, Type autoCompleteType)
        {
            // A scope is built only when Context exists and the autocomplete type is a column
            // type. Otherwise null means indication is not restricted.
            if (context is null)
            {
                return null;
            }

            if (!ExcelTypeHelper.IsColumnType(autoCompleteType))
            {
                return null;
            }

            // The column-type case requires a selection expression in Context; without one, the
            // session cannot open.
            if (!ExcelOptionsHelpers.ExtractExpressionSelection(context, out var excelExpressionModelItem) || excelExpressionModelItem is null)
            {
                throw new ExcelExpressionToolException(Design.Properties.UiPath_Excel_Activities_Design.ExcelTool_NoSelectionExpressionError);
            }

            // An expression the translator cannot resolve aborts the session, and the raw
            // expression text is included in the message.
            ExcelNamedItem excelNamedItem = _expressionTranslator.FromExpression(excelExpressionModelItem, false);
            if (excelNamedItem is null)
            {
                throw new ExcelExpressionToolException(string.Format(
                    Design.Properties.UiPath_Excel_Activities_Design.ExcelTool_OpenSession_UnableToIndicateForExpression,
                    excelExpressionModelItem?.RawExpression));
            }

            bool hasHeaders = ExcelOptionsHelpers.HasHeaders(context);
            // The display name prefers the preview text and falls back to the raw expression when
            // the provider or its Preview returns null.
            string rawExpressionText = new ExcelExpressionPreviewProvider(_expressionTranslator.ExpressionLanguage, true, true)
                .GetPreviewFor(excelExpressionModelItem)
                ?.Preview ?? excelExpressionModelItem.RawExpression;

            return new IndicationScope
            {
                Type = GetIndicationScopeType(excelNamedItem.Type),
                Sheet = excelNamedItem.Sheet,
                Address = excelNamedItem.Name ?? excelNamedItem.Address,
                HasHeaders = hasHeaders,
                ScopeDisplayName = rawExpressionText,
                UseRelativeToScope = ExcelTypeHelper.IsCurrentRowType(autoCompleteType),
            };
        }

        private IndicationScopeType GetIndicationScopeType(ExcelNamedItemType namedItemType)
        {
            // Named-item types not listed here throw NotSupportedException, which propagates out
            // of OpenSession.
            return namedItemType switch
            {
                ExcelNamedItemType.Sheet => IndicationScopeType.Sheet,
                ExcelNamedItemType.Range => IndicationScopeType.Range,
                ExcelNamedItemType.PivotTable => IndicationScopeType.PivotTable,
                ExcelNamedItemType.Table => IndicationScopeType.Table,
                _ => throw new NotSupportedException(Design.Properties.UiPath_Excel_Activities_Design.ExcelTool_OpenSession_ExpressionTypeNotSupported),
            };
        }

        protected override void Dispose(bool disposing)
        {
            // Disposal is idempotent: later calls return immediately.
            if (_disposed)
            {
                return;
            }

            // Exceptions raised while disposing are traced, not rethrown, and _disposed is set
            // either way. The two wrappers are disposed in this order inside a single try block.
            try
            {
                if (disposing)
                {
                    _designTimeExcelWrapper?.Dispose();

                    _excelAddinWrapper?.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{nameof(ExcelExpressionTool)} - WorkbookApplication Dispose - {ex}");
            }

            _disposed = true;
        }

        /// <summary>
        /// Returns a tool whose first poll already reports Cancel.
        /// </summary>
        public static ExternalExpressionTool CreateCancelTool()
        {
            return new ExternalExpressionToolCanceled();
        }
    }
}
