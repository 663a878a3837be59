/*
 * Opens an Excel-backed expression tool for the designer. OpenExpressionTool reads the workbook
 * path and passwords from the autocomplete context and builds visible arguments that open an
 * existing workbook. It asks the injected factory for a design-time Excel wrapper and creates the
 * tool with the translator's expression builder. If no workbook is found or the factory returns
 * null, a cancel tool comes back. If the tool cannot be created, InstallAddIn logs telemetry,
 * offers to install the add-in, and still returns a cancel tool, so that request ends without a
 * tool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Business;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.API.Models;
using System.Activities.Presentation;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Shared.Activities;
using UiPath.Excel.Activities.Design.Services.Telemetry;
using UiPath.Shared.Telemetry.Contracts;
using UiPath.Shared.Telemetry.Services;
using UiPath.Shared.Activities.Design.Utils;
using Resources = UiPath.Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design;

namespace UiPath.Excel.Activities.Design.Services.Helpers;

/// <summary>
/// Wraps external expression tool logic such as opening a path in Excel, installing it etc.
/// </summary>
internal class ExternalExpressionToolManager
{
    /// <summary>
    /// The troubleshooting page is formatted into both the install prompt and its telemetry text.
    /// </summary>
    internal const string TroubleshootingDocumentLink = "https://docs.product.example/installation-and-upgrade/docs/excel-add-in#troubleshooting-excel-add-in-issues"; 

    /// <summary>
    /// Takes workbook arguments and start options. A null result makes OpenExpressionTool return a
    /// cancel tool.
    /// </summary>
    private readonly Func<WorkbookArguments, ExcelStartOptions, IDesignTimeExcelWrapper> _excelAppFactory;
    private readonly IUserInteractionService _userInteractionService;
    private readonly IExcelAddInInstallerService _excelAddInInstallerService;
    private readonly IJsonSerializer _jsonSerializer;
    /// <summary>
    /// Passed unchanged to every factory call.
    /// </summary>
    private readonly ExcelStartOptions _excelStartOptions;
    private readonly IExcelExpressionTranslator _translator;
    private readonly ITelemetryService _telemetryService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExternalExpressionToolManager"/> class.
    /// </summary>
    /// <param name="excelAppFactory">A function that creates a new wrapper object taking a workbook arguments object.</param>
    /// <param name="translator">External expression language translator.</param>
    /// <param name="userInteractionService">The user interaction service implementation.</param>
    /// <param name="excelAddInInstallerService">Service used to install Excel add-in.</param>
    /// <param name="jsonSerializer">Json serializer implementation.</param>
    /// <param name="excelStartOptions">Provides details if Excel should start new instance, reuse some instance, etc.</param>
    public ExternalExpressionToolManager(Func<WorkbookArguments, ExcelStartOptions, IDesignTimeExcelWrapper> excelAppFactory,
        IExcelExpressionTranslator translator,
        IUserInteractionService userInteractionService,
        IExcelAddInInstallerService excelAddInInstallerService,
        IJsonSerializer jsonSerializer,
        ExcelStartOptions excelStartOptions)
    {
        _excelAppFactory = excelAppFactory;
        _translator = translator;
        _userInteractionService = userInteractionService;
        _excelAddInInstallerService = excelAddInInstallerService;
        _jsonSerializer = jsonSerializer;
        _excelStartOptions = excelStartOptions;
        // The telemetry service is created here, not injected, so each manager has its own.
        _telemetryService = new DesignTimeTelemetryService();
    }

    public ExternalExpressionTool OpenExpressionTool(Type autocompleteType, Dictionary<string, object> context, Type targetType)
    {
        // parse workbook options from context
        SimpleWorkbookFileOptions workbookOptions = null;
        // Only ContextNotSupportedException is rewrapped with a localized message. Other
        // exceptions from extraction propagate unchanged.
        try
        {
            // With askForTemplate true, the Excel card designer may prompt for a template when no
            // path resolves. A false result, such as a null data source or a declined prompt,
            // yields a cancel tool. isTemplateFile is not used afterwards.
            if (!ExcelOptionsHelpers.ExtractWorkbookOptions(context, out workbookOptions, out var isTemplateFile, askForTemplate: true))
            {
                return ExcelExpressionTool.CreateCancelTool();
            }
        }
        catch (ContextNotSupportedException cne)
        {
            throw new NotSupportedException(Resources.InvalidExcelContextException, cne);
        }    

        // CreateNew and CloseWorkbook are false, so an existing file is opened and kept open.
        // Visible is forced so the user can work in it.
        var workbookArguments = new WorkbookArguments
        {
            CreateNew = false,
            Password = workbookOptions.Password,
            EditPassword = workbookOptions.EditPassword,
            Path = workbookOptions.FilePath,
            CloseWorkbook = false,
            Visible = true    // force to visible
        };

        // The same start options apply on every call.
        var designTimeExcelAppWrapper = _excelAppFactory(workbookArguments, _excelStartOptions);
        if (designTimeExcelAppWrapper == null)
        {
            return ExcelExpressionTool.CreateCancelTool();
        }

        // The as cast yields null when the builder lacks the add-in interface, and that null is
        // passed on as is.
        var expressionBuilder = ExcelBuilderFactory.Create(_translator.ExpressionLanguage, null) as IExcelAddInExpressionBuilder;

        // A null tool sends control to the add-in install flow.
        var externalExpressionTool = ExcelExpressionTool.Create(designTimeExcelAppWrapper, targetType, _jsonSerializer, expressionBuilder, _translator, ExcelAddInWrapper.Create);
        if (externalExpressionTool == null)
        {
            return InstallAddIn();
        }

        // The request's autocomplete type and context are attached only to a successfully created
        // tool.
        externalExpressionTool.AutoCompleteType = autocompleteType;
        externalExpressionTool.Context = context;
        return externalExpressionTool;
    }

    private ExternalExpressionTool InstallAddIn()
    {
        // A null delegate means no installer is available. That case is logged and raised as a
        // failed-to-connect ExcelExpressionToolException.
        var installAddInDelegate = _excelAddInInstallerService.GetInstallDelegate();
        if (installAddInDelegate == null)
        {
            _telemetryService.TrackEvent(InstallAddInEvent.From(Resources.ExcelExpressionToolFailedToConnect), null);
            throw new ExcelExpressionToolException(Resources.ExcelExpressionToolFailedToConnect);
        }

        // The event is logged before the question, so it is recorded whether or not the user
        // agrees.
        _telemetryService.TrackEvent(InstallAddInEvent.From(string.Format(Resources.ExcelExpressionTool_InstallExcelAddIn_Message, TroubleshootingDocumentLink)), null);

        // The dialog is owned by the main window so it stays in front of it.
        var shouldInstall = _userInteractionService.ShowQuestion(
            string.Format(Resources.ExcelExpressionTool_InstallExcelAddIn_Message, TroubleshootingDocumentLink),
            Resources.ExcelExpressionTool_InstallExcelAddIn_Title,
            WindowHelper.FindMainWindow());

        if (shouldInstall)
        {
            installAddInDelegate();
        }

        // A cancel tool comes back even after installing, so the user must open the tool again.
        return ExcelExpressionTool.CreateCancelTool();
    }
}
