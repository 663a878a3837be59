/*
 * Lets the designer pick a cell, column, range, sheet or pivot table in an Excel workbook through
 * an add-in and turns the pick into an expression. Create checks the target type and gets the
 * add-in connection from a factory, quitting and disposing the workbook wrapper on every failure
 * path; a created tool owns both wrappers and releases them in Dispose. OpenSession sends a JSON
 * indication request shaped by the target type, AutoCompleteType and Context, and returns the
 * add-in's session id. GetSelection polls that session and maps the reply, or any exception, to a
 * string dictionary keyed by the constants below.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Excel.Activities.Design.Properties;
using SemanticVersion = UiPath.Excel.Activities.Design.Business.AddInContract.SemanticVersion;
using UiPath.Activities.Contracts.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Diagnostics;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Services
{
    internal sealed class ExcelExpressionTool : ExternalExpressionTool
    {
        /// <summary>
        /// Keys and status values of the dictionary returned by GetSelection; ResponseCancel is
        /// internal because the canceled tool reports it too.
        /// </summary>
        public const string SessionIdKey = "SessionId";
        public const string ResponseStatusKey = "ResponseStatus";
        public const string ResponseValueKey = "ResponseValue";
        public const string ResponseValueTypeKey = "ResponseValueType";
        public const string ResponseHResult = "HResult";
        private const string ResponseReady = "Ready";
        private const string ResponseNotReady = "NotReady";
        internal const string ResponseCancel = "Cancel";
        private const string ResponseError = "Error";
        private const string ResponseWrongSession = "WrongSession";
        public const string IsAbsoluteKey = "IsAbsolute";

        /// <summary>
        /// Client version placed in every request envelope sent to the add-in.
        /// </summary>
        private readonly SemanticVersion _version = new SemanticVersion { Major = 1, Minor = 0, Patch = 0 };

        private readonly IDesignTimeExcelWrapper _designTimeExcelWrapper;
        /// <summary>
        /// Not readonly because Create assigns it through an object initializer after construction.
        /// </summary>
        private IExcelAddInWrapper _excelAddinWrapper;
        private readonly Type _targetType;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IExcelAddInExpressionBuilder _excelExpressionBuilder;
        private readonly IExcelExpressionTranslator _expressionTranslator;
        private bool _disposed;

        /// <summary>
        /// Read by OpenSession to build an indication scope; null means no scope.
        /// </summary>
        public Dictionary<string, object> Context { get; set; }

        /// <summary>
        /// Read by OpenSession and GetSelection; it selects column versus cell mode, dynamic
        /// sheets, scoping and the IsAbsolute entry.
        /// </summary>
        public Type AutoCompleteType { get; set; }

        /// <summary>
        /// Private so instances come only from Create, which also supplies the add-in wrapper; the
        /// target type is stored without a null check.
        /// </summary>
        private ExcelExpressionTool(IDesignTimeExcelWrapper designTimeExcelWrapper, Type targetType, IJsonSerializer jsonSerializer, IExcelAddInExpressionBuilder expressionBuilder, IExcelExpressionTranslator expressionTranslator)
        {
            _designTimeExcelWrapper = designTimeExcelWrapper ?? throw new ArgumentNullException(nameof(designTimeExcelWrapper));
            _jsonSerializer = jsonSerializer ?? throw new ArgumentNullException(nameof(jsonSerializer));
            _excelExpressionBuilder = expressionBuilder ?? throw new ArgumentNullException(nameof(expressionBuilder));
            _expressionTranslator = expressionTranslator ?? throw new ArgumentNullException(nameof(expressionTranslator));

            _targetType = targetType;
        }

        public override string OpenSession(Dictionary<string, string> sessionData)
        {
            if (sessionData == null) throw new ArgumentNullException(nameof(sessionData));

            // The scope is built before anything is sent, so a missing or untranslatable selection
            // expression throws ExcelExpressionToolException without opening a session in the
            // add-in.
            var scopeInfo = BuildIndicationScopeIfAny(Context, AutoCompleteType);

            var indicationRequest = new IndicationRequest
            {
                Mode = GetSelectionMode(),
                WorkbookFullName = _designTimeExcelWrapper.FullName,
                IndicationScope = scopeInfo,
                IsDynamicSheet = AutoCompleteType.IsSheetType()
            };

            // The request body is the serialized IndicationRequest; the reply body is read as a
            // SessionToken in JSON.
            var communicationResp = _excelAddinWrapper.EnterSelectionMode(BuildRequest(indicationRequest));
            var sessionToken = _jsonSerializer.Deserialize<SessionToken>(communicationResp.Body);
            // Brings the Excel window forward once the add-in is in selection mode.
            _designTimeExcelWrapper.ActivateWindow();
            return sessionToken.SessionId;
        }

        public override bool Ping(string sessionId)
        {
            // No liveness check is made; every session is reported alive.
            return true;
        }

        public override Dictionary<string, string> GetSelection(string sessionId)
        {
            // Starts with the session id; every catch block clears it, so error replies carry no
            // session id.
            var responseData = new Dictionary<string, string>
            {
                { SessionIdKey, sessionId }
            };
            try
            {
                var communicationResp = _excelAddinWrapper.GetSelection(BuildRequest(sessionId));
                var selection = _jsonSerializer.Deserialize<SelectionResponse>(communicationResp.Body);
                if (selection != null)
                {
                    // A status outside these three cases leaves the dictionary with only the
                    // session id and no status entry.
                    switch (selection.Status)
                    {

                        case SelectionStatus.Ready:
                            responseData.Add(ResponseStatusKey, ResponseReady);

                            //build expression
                            var expr = BuildExpression(selection, out var expressionType);
                            responseData.Add(ResponseValueKey, expr);
                            responseData.Add(ResponseValueTypeKey, expressionType?.AssemblyQualifiedName);
                            if (AutoCompleteType.IsColumnNameType())
                                responseData.Add(IsAbsoluteKey, string.Empty); // default value for relative columns resolution.  
                            break;
                        case SelectionStatus.Cancel:
                            responseData.Add(ResponseStatusKey, ResponseCancel);
                            break;
                        case SelectionStatus.NotReady:
                            responseData.Add(ResponseStatusKey, ResponseNotReady);
                            break;
                    }
                }
                else
                {
                    // A body that deserializes to null is reported as an error with the raw body
                    // in the value.
                    responseData.Add(ResponseStatusKey, ResponseError);
                    responseData.Add(ResponseValueKey, "Invalid Excel AddIn response: " + communicationResp.Body);
                }
            }
            catch (ExcelExpressionWrongSessionException)
            {
                // Caught before the general tool exception because it derives from it; the reply
                // holds only the WrongSession status.
                responseData.Clear();
                responseData.Add(ResponseStatusKey, ResponseWrongSession);
            }
            catch (ExcelExpressionToolException ex)
            {
                responseData.Clear();
                // When the failure wraps a COMException, its HResult is added as a decimal string.
                var comException = ex?.InnerException as COMException;
                if (comException != null)
                {
                    responseData.Add(ResponseHResult, comException.HResult.ToString());
                }
                responseData.Add(ResponseStatusKey, ResponseError);
                responseData.Add(ResponseValueKey, "Invalid Excel AddIn response: " + ex.ToString());
            }
            catch (Exception ex)
            {
                // Any other exception becomes an Error reply carrying the exception text.
                responseData.Clear();
                responseData.Add(ResponseStatusKey, ResponseError);
                responseData.Add(ResponseValueKey, "Invalid Excel AddIn response: " + ex.ToString());
            }
            return responseData;
        }

        public override void Quit()
        {
            _designTimeExcelWrapper.MinimizeWindow();
        }

        /// <summary>
        /// Serializes the context to JSON and places that string as Body of the envelope, which is
        /// then serialized again, so the body is JSON nested inside JSON as a string value.
        /// </summary>
        private string BuildRequest<T>(T context)
        {
            var request = new Request
            {
                ClientVersion = _version,
                Body = _jsonSerializer.Serialize(context)
            };
            return _jsonSerializer.Serialize(request);
        }

        /// <summary>
        /// Polling envelope with only the session id and no body; a string argument picks this
        /// overload over the generic one, since C# prefers the non-generic candidate.
        /// </summary>
        private string BuildRequest(string sessionId)
        {
            var request = new Request
            {
                ClientVersion = _version,
                SessionId = sessionId
            };
            return _jsonSerializer.Serialize(request);
        }

        public static ExcelExpressionTool Create(IDesignTimeExcelWrapper workbookApplication, Type targetType, IJsonSerializer jsonSerializer, IExcelAddInExpressionBuilder expressionBuilder, IExcelExpressionTranslator expressionTranslator, Func<IDesignTimeExcelWrapper, IJsonSerializer, IExcelAddInWrapper> _addInFactory)
        {
            // Checked first so an incompatible type fails before any add-in connection is
            // attempted; the workbook is still released.
            if (!targetType.IsTypeCompatibleWithExcel())
            {
                QuitAndDisposeWorkbookApplication(workbookApplication);
                throw new ArgumentException(string.Format(UiPath_Excel_Activities_Design.ExcelExpressionToolTypeIncompatibleWithExcel, targetType));
            }


            IExcelAddInWrapper excelConnector = null;
            try
            {
                // The factory gets the workbook wrapper and serializer and returns the add-in
                // connection; ExcelException makes Create return null, any other exception is
                // wrapped in ExcelExpressionToolException, and both paths quit and dispose the
                // workbook first.
                excelConnector = _addInFactory(workbookApplication, jsonSerializer);
            }
            catch (UiPath.Excel.ExcelException ex)
            {
                Trace.TraceError(ex.ToString());

                QuitAndDisposeWorkbookApplication(workbookApplication);

                return null;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());

                QuitAndDisposeWorkbookApplication(workbookApplication);

                throw new ExcelExpressionToolException(Properties.UiPath_Excel_Activities_Design.ExcelExpressionToolFailedToConnect, ex);
            }

            // A factory that returns null is treated like the ExcelException case: the workbook is
            // released and no tool is created.
            if (excelConnector == null)
            {
                QuitAndDisposeWorkbookApplication(workbookApplication);

                return null;
            }

            // From here the tool owns both wrappers and disposes them in Dispose.
            return new ExcelExpressionTool(workbookApplication, targetType, jsonSerializer, expressionBuilder, expressionTranslator)
            {
                _excelAddinWrapper = excelConnector
            };
        }

        private static void QuitAndDisposeWorkbookApplication(IDesignTimeExcelWrapper workbookApplication)
        {
            // Quit is called while the wrapper is still undisposed.
            workbookApplication.QuitIfINewInstance();
            workbookApplication.Dispose();
        }

        private IndicationMode GetSelectionMode()
        {
            // Example: an ExcelValue target with a column autocomplete type gives Column mode,
            // with any other autocomplete type Cell; a pivot-table reference gives PivotTable;
            // every other type falls back to Range.
            var isTypeOrSubtypeOfExcelValue = ExcelTypesCompatibilityRules.AreTypesCompatible(_targetType, typeof(ExcelValue));
            if (isTypeOrSubtypeOfExcelValue)
            {
                return AutoCompleteType.IsColumnType() ? IndicationMode.Column : IndicationMode.Cell;
            }

            if(typeof(IPivotTableRef).IsAssignableFrom(_targetType))
            {
                return IndicationMode.PivotTable;
            }

            return IndicationMode.Range;
        }


        private string BuildExpression(SelectionResponse selectionResponse, out Type expressionType)
        {
            // Exact type comparison: only ISheetRef and WorksheetQuickHandle themselves take the
            // sheet path, using just the selection's Sheet; other types are left to the builder,
            // which also picks the expression type.
            if (_targetType == typeof(ISheetRef) || _targetType == typeof(WorksheetQuickHandle))
            {
                expressionType = typeof(WorksheetQuickHandle);
                return _excelExpressionBuilder.Sheet(selectionResponse.Sheet).BuildAndReset();
            }

            return _excelExpressionBuilder.BuildAndReset(selectionResponse, AutoCompleteType, out expressionType);
        }

        private IndicationScope BuildIndicationScopeIfAny(Dictionary<string, object> context, Type autoCompleteType)
        {
            // Scopes apply only to column autocompletion with a context; otherwise the add-in gets
            // no scope.
            if (context == null)
                return null;

            if (!autoCompleteType.IsColumnType())
                return null;

            // Past this point a usable selection expression is required; missing or untranslatable
            // ones throw, and OpenSession lets the exception escape.
            if (!context.ExtractExpressionSelection(out UiPathExpression selection) || selection == null)
            {
                throw new ExcelExpressionToolException(UiPath_Excel_Activities_Design.ExcelTool_NoSelectionExpressionError);
            }

            var translatedValue = _expressionTranslator.FromExpression(selection, false);
            if (translatedValue == null)
            {
                throw new ExcelExpressionToolException(string.Format(UiPath_Excel_Activities_Design.ExcelTool_OpenSession_UnableToIndicateForExpression, selection?.RawExpression));
            }

            var hasHeaders = context.HasHeaders();
            // The display name is the preview text when one exists, else the raw expression.
            var previewValue = new ExcelExpressionPreviewProvider().GetPreviewFor(selection).Preview ?? selection.RawExpression;


            // Address prefers the named item's name over its cell address; relative-to-scope
            // resolution is turned on only for current-row autocompletion.
            return new IndicationScope
            {
                Type = GetIndicationScopeType(translatedValue.Type),
                Sheet = translatedValue.Sheet,
                Address = translatedValue.Name ?? translatedValue.Address,
                HasHeaders = hasHeaders,
                ScopeDisplayName = previewValue,
                UseRelativeToScope = AutoCompleteType.IsCurrentRowType()
            };
        }

        private IndicationScopeType GetIndicationScopeType(ExcelNamedItemType namedItemType)
        {
            switch (namedItemType)
            {
                // A sheet, or a workbook-level named item, is indicated as a whole sheet.
                case ExcelNamedItemType.Sheet:
                case ExcelNamedItemType.Workbook:
                    return IndicationScopeType.Sheet;
                case ExcelNamedItemType.Range:
                    return IndicationScopeType.Range;
                case ExcelNamedItemType.PivotTable:
                    return IndicationScopeType.PivotTable;
                case ExcelNamedItemType.Table:
                    return IndicationScopeType.Table;
                // Any other named item type throws NotSupportedException, which propagates out of
                // OpenSession.
                default:
                    throw new NotSupportedException(UiPath_Excel_Activities_Design.ExcelTool_OpenSession_ExpressionTypeNotSupported);
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here, so the wrappers are disposed at most once.
            if (_disposed)
                return;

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
                // Disposal errors are traced, not rethrown, and the tool is still marked disposed.
                Trace.TraceError($"ExcelExpressionTool - WorkbookApplication Dispose - {ex}");
            }

            _disposed = true;
        }

        public static ExternalExpressionTool CreateCancelTool()
        {
            // Returns a tool whose sessions report Cancel at once, without touching Excel.
            return new ExternalExpressionToolCanceled();
        }
    }
}
