/*
 * Shows a tabbed window where the user checks or edits the version, bitness and install path of
 * Excel, Outlook, Word and PowerPoint, then builds a repair action for the selected tab. The first
 * button writes an execution plan to the output console and swaps in the action buttons. Those
 * buttons either run the repair through RegistryRepair with a rollback script or save the script
 * as a .reg file. Every button first copies the form values into the selected OfficeAppInfo. Any
 * edit to a field, or a tab switch, clears the console and returns to the plan stage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions;
using UiPath.Integration.OfficeExtensions.Properties;
using UiPath.Integration.OfficeExtensions.Utils;
using ComboBox = System.Windows.Controls.ComboBox;
using Microsoft.Win32;
using TextBox = System.Windows.Controls.TextBox;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    [ExcludeFromCodeCoverage]
    public partial class OfficeRepairWindow : IOfficeRepairWindow
    {
        private readonly ILogWriter _logWriter;
        private readonly IOfficeAppLookup _officeAppLookup;
        private readonly ConsoleLogger _consoleLogger;
        private readonly IList<OfficeAppInfo> _appInfos;
        /// <summary>
        /// The selected tab index is used directly as the list index, so _appInfos must be ordered
        /// like the tabs.
        /// </summary>
        private OfficeAppInfo CurrentAppInfo => _appInfos[Tabs.SelectedIndex];

        /// <summary>
        /// Links each app type to its version combo, bitness combo and path box; filled once in the
        /// constructor and then only read.
        /// </summary>
        private readonly Dictionary<OfficeAppType, OfficeInfoForm> _appTypeToUiElementsMap = new Dictionary<OfficeAppType, OfficeInfoForm>();

        internal OfficeRepairWindow(IList<OfficeAppInfo> officeAppInfos, IOfficeAppLookup officeAppLookup, ILogWriter logWriter)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the combo boxes and path boxes it stores
            // are created there.
            InitAppTypeToUiElementsMap();

            Title = Properties.Resources.OfficeRepairWindow_Window_Title;
            _appInfos = officeAppInfos;
            _logWriter = logWriter;
            _officeAppLookup = officeAppLookup;
            _consoleLogger = new ConsoleLogger(OutputConsole, _logWriter);
            // Runs last because it needs both the map and _appInfos.
            InitForm();
        }
        private void InitAppTypeToUiElementsMap()
        {
            _appTypeToUiElementsMap[OfficeAppType.Excel] = new OfficeInfoForm(ExcelVersionComboBox, ExcelBitnessComboBox, ExcelFilePath);
            _appTypeToUiElementsMap[OfficeAppType.Outlook] = new OfficeInfoForm(OutlookVersionComboBox, OutlookBitnessComboBox, OutlookFilePath);
            _appTypeToUiElementsMap[OfficeAppType.Word] = new OfficeInfoForm(WordVersionComboBox, WordBitnessComboBox, WordFilePath);
            _appTypeToUiElementsMap[OfficeAppType.PowerPoint] = new OfficeInfoForm(PowerPointVersionComboBox, PowerPointBitnessComboBox, PowerPointFilePath);
        }

        private void InitForm()
        {
            foreach (var kvp in _appTypeToUiElementsMap)
            {
                // FirstOrDefault passes null for any app type missing from the supplied list.
                ControlHelpers.InitializeForm(_appInfos.FirstOrDefault(x => x.AppType == kvp.Key), kvp.Value);

                // Handlers are attached only after the initial fill, so populating the form does
                // not trigger a reset.
                kvp.Value.Version.SelectionChanged += VersionComboBoxSelectionChanged;
                kvp.Value.Bitness.SelectionChanged += BitnessComboBoxSelectionChanged;
                kvp.Value.PathTextBox.TextChanged += FilePathTextChanged;
            }

            Tabs.SelectionChanged += TabsOnSelectionChanged;
        }

        private void BrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            var selectedApp = CurrentAppInfo.AppType;
            var selectedAppUiElements = _appTypeToUiElementsMap[selectedApp];
            var openFileDialog = new OpenFileDialog();

            // ShowDialog returns a nullable bool, and only true means a file was chosen.
            if (openFileDialog.ShowDialog() == true)
            {
                // Setting the text raises FilePathTextChanged, which resets the window to the plan
                // stage before the lookup refills the form.
                selectedAppUiElements.PathTextBox.Text = openFileDialog.FileName;
                try
                {
                    ControlHelpers.InitializeForm(_officeAppLookup
                            .GetAppInfo(selectedApp, openFileDialog.FileName),
                        selectedAppUiElements);
                }
                catch (Exception ex)
                {
                    // A failed lookup is written only to the log writer, not the console, and the
                    // chosen path stays in the box.
                    _logWriter.Trace($"OfficeRepairWindow -Error: {ex}");
                }
            }
        }

        private void GeneratePlanButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Disabled at once so the plan cannot be requested twice; TryExecuteAction enables it
            // again in its finally block.
            GeneratePlanPanel.IsEnabled = false;
            // Copies the form into CurrentAppInfo so the plan reflects what is shown rather than
            // what was first loaded.
            UpdateAppInfo();
            GeneratePlan(CurrentAppInfo);
        }

        private void RunRepairButton_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateAppInfo();
            RunFixAndResetButtons(CurrentAppInfo);
        }

        private void GenerateRegButton_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateAppInfo();
            GenerateRegFile(CurrentAppInfo);
        }

        private void UpdateAppInfo()
        {
            var officeInfoForm = _appTypeToUiElementsMap[CurrentAppInfo.AppType];

            // Each combo item's Tag holds the enum value that is stored on the app info.
            CurrentAppInfo.Bitness = (OfficeBitness)((ComboBoxItem)officeInfoForm.Bitness.SelectedItem).Tag;
            CurrentAppInfo.Version = (OfficeVersion) ((ComboBoxItem) officeInfoForm.Version?.SelectedItem)?.Tag;
            CurrentAppInfo.InstallPath = officeInfoForm?.PathTextBox?.Text;
        }

        private void RunFixAndResetButtons(OfficeAppInfo officeAppInfo)
        {
            // Passing true returns the window to the plan stage after the repair has run.
            TryExecuteAction(officeAppInfo, ExecuteRepairActions, true);
        }

        private void GenerateRegFile(OfficeAppInfo officeAppInfo)
        {
            TryExecuteAction(officeAppInfo, action =>
            {
                var script = action.GenerateScript();
                // The default name comes from the app type, for example "RepairExcelInterop.reg"
                // for Excel.
                var dlg = new SaveFileDialog
                {
                    Filter = @"Registry files (*.reg)|*.reg",
                    DefaultExt = "reg",
                    AddExtension = true,
                    FileName = $"Repair{CurrentAppInfo.AppType}Interop.reg"
                };

                // If the dialog is cancelled, nothing is written.
                if (dlg.ShowDialog() == true)
                {
                    File.WriteAllText(Path.GetFullPath(dlg.FileName), script);
                }
            });
        }

        private void GeneratePlan(OfficeAppInfo officeAppInfo)
        {
            TryExecuteAction(officeAppInfo, action =>
            {
                action.WriteExecutionPlanToConsole();
                // Once the plan is printed, the plan panel is swapped for the action buttons.
                GeneratePlanPanel.Visibility = Visibility.Hidden;
                ActionButtonsPanel.Visibility = Visibility.Visible;
                ActionButtonsPanel.IsEnabled = true;
            });
        }

        private void ExecuteRepairActions(RepairOfficeInteropAction action)
        {
            // Produces both the repair script and a rollback script, which are passed to
            // RegistryRepair along with the app name and the console logger.
            var script = action.GenerateScript(out var rollbackScript);
            var registryRepair = new RegistryRepair(new FileSystemService(), new ExternalProcessExecutor());
            registryRepair.ExecuteRepairActions(action.OfficeApp.ToString(), script, rollbackScript, _consoleLogger);
        }

        private void TryExecuteAction(OfficeAppInfo officeAppInfo, Action<RepairOfficeInteropAction> action, bool resetActionButtons = false)
        {
            // Clears the console and disables both panels before the action is built.
            ResetConsoleAndDisableActionButtons();
            var repairActionProcessor = RepairOfficeInteropActionFactory.BuildFor(officeAppInfo, _consoleLogger);
            try
            {
                action.Invoke(repairActionProcessor);
            }
            catch(Exception ex)
            {
                // An exception thrown by the action is shown in the output console instead of
                // escaping the click handler.
                LogException(ex);
            }
            finally
            {
                // Runs on both success and failure, so the panels are always enabled again; with
                // resetActionButtons set, the action buttons are also hidden.
                Dispatcher.Invoke(() =>
                {
                    if (resetActionButtons)
                        ResetActionButtons();
                    EnableActionButtons();
                });
            }
        }

        private void EnableActionButtons()
        {
            ActionButtonsPanel.IsEnabled = true;
            GeneratePlanPanel.IsEnabled = true;
        }

        private void ResetActionButtons()
        {
            ActionButtonsPanel.Visibility = Visibility.Hidden;
            GeneratePlanPanel.Visibility = Visibility.Visible;
        }

        private void ResetConsoleAndDisableActionButtons()
        {
            Dispatcher.Invoke(() =>
            {
                OutputConsole.Visibility = Visibility.Visible;
                OutputConsole.Text = string.Empty;
                ActionButtonsPanel.IsEnabled = false;
                GeneratePlanPanel.IsEnabled = false;
            });
        }

        private void LogException(Exception ex)
        {
            // Prints the localized error title, a colon, a newline and the full exception text.
            _consoleLogger.Trace(Properties.Resources.OfficeRepairWindow_MessageError_Title + ": " + Environment.NewLine + " " + ex.ToString());
        }

        private void FilePathTextChanged(object sender, TextChangedEventArgs e)
        {
            ResetToGenerateScriptPlan();
        }

        private void VersionComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetToGenerateScriptPlan();
        }

        private void BitnessComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetToGenerateScriptPlan();
        }

        private void TabsOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetToGenerateScriptPlan();
        }

        /// <summary>
        /// Shared by every field and tab change handler: shows the plan panel, hides the action
        /// buttons, enables both panels and clears the console.
        /// </summary>
        private void ResetToGenerateScriptPlan()
        {
            Dispatcher.Invoke(() =>
            {
                ActionButtonsPanel.Visibility = Visibility.Hidden;
                GeneratePlanPanel.Visibility = Visibility.Visible;
                ActionButtonsPanel.IsEnabled = true;
                GeneratePlanPanel.IsEnabled = true;
                OutputConsole.Text = "";
            });
        }

        /// <summary>
        /// Explicit interface member that forwards to Window.ShowDialog, so callers using the
        /// interface get the modal result.
        /// </summary>
        System.Nullable<bool> IOfficeRepairWindow.ShowDialog() => this.ShowDialog();
    }
}
