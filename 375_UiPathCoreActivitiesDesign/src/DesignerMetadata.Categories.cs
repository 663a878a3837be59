/*
 * Assigns a category to each workflow activity type, and to several types whose names end in
 * WithBodyFactory, by attaching a CategoryAttribute to it through a workflow designer
 * AttributeTableBuilder. Every category is a string of dot-separated segments, such as UI
 * Automation.Element.Mouse, and types given the same string share a category. The one method here
 * takes a builder from its caller and only adds entries to it; turning the builder into an
 * attribute table happens outside this method. No state is kept between calls. Each registration
 * is an independent AddCustomAttributes call, so a type's category comes from the string on its
 * own line, not from the code comment above its group.
 */
using System.Activities.Presentation.Metadata;
using System;
using System.ComponentModel;
using UiPath.Core.Activities;
using System.Activities;
using System.Linq.Expressions;
using System.Windows;
using System.Activities.Presentation.View;
using System.Activities.Presentation;
using System.Activities.Presentation.Validation;
using System.Activities.Statements;
using System.Activities.Core.Presentation;
using System.Activities.Core.Presentation.Factories;
using UiPath.Core.Activities.Utilities;
using System.Windows.Controls;
using System.Management.Automation;
using System.Data;
using UiPath.Studio.Activities.Api;
using UiPath.Core.Activities.Design.Controls;
using UiPath.Core.Activities.Design.Properties;
using UiPath.Core.Extensions;
using UiPath.Core.Activities.Design.Factories;
using System.Windows.Controls.Primitives;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Designer metadata extension. The extension is used to register custom attributes used by workflow activities.
    /// </summary>
    public partial class DesignerMetadata : IRegisterMetadata
    {
        /// <summary>
        /// Reads nothing and returns nothing, so its whole effect is the set of type-to-category
        /// entries it leaves in the builder. Each string is passed exactly as written, with no
        /// check that a segment matches the spelling used on other lines, so a changed character in
        /// one string gives that type its own separate category text. Generic activities are named
        /// by open generic definitions such as ForEach&lt;&gt;, so no type argument is fixed when
        /// they are registered.
        /// </summary>
        private void AddCategoryAttribute(AttributeTableBuilder builder)
        {
            // The element group uses UI Automation.Element followed by an action segment: Mouse,
            // Keyboard, Control, Find, Attribute or Event. For example, UI
            // Automation.Element.Mouse has three segments, and the three calls that use it
            // register Click, DoubleClickWithBodyFactory and Hover.
            builder.AddCustomAttributes(typeof(Click), new CategoryAttribute("UI Automation.Element.Mouse"));
            // The WithBodyFactory type is named here rather than a plain DoubleClick type, and
            // only the type that is named receives the category, so changing the name moves the
            // category to a different type.
            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), new CategoryAttribute("UI Automation.Element.Mouse"));
            builder.AddCustomAttributes(typeof(Hover), new CategoryAttribute("UI Automation.Element.Mouse"));
            // The keyboard types share one string, and TypeSecureText gets the same category as
            // TypeInto.
            builder.AddCustomAttributes(typeof(TypeInto), new CategoryAttribute("UI Automation.Element.Keyboard"));
            builder.AddCustomAttributes(typeof(TypeSecureText), new CategoryAttribute("UI Automation.Element.Keyboard"));
            builder.AddCustomAttributes(typeof(SendHotkey), new CategoryAttribute("UI Automation.Element.Keyboard"));
            // These eight calls, GetValue through Highlight, all use UI
            // Automation.Element.Control.
            builder.AddCustomAttributes(typeof(GetValue), new CategoryAttribute("UI Automation.Element.Control"));
            builder.AddCustomAttributes(typeof(SetValue), new CategoryAttribute("UI Automation.Element.Control"));
            builder.AddCustomAttributes(typeof(Check), new CategoryAttribute("UI Automation.Element.Control"));
            builder.AddCustomAttributes(typeof(SelectItem), new CategoryAttribute("UI Automation.Element.Control"));
            builder.AddCustomAttributes(typeof(SelectMultipleItems), new CategoryAttribute("UI Automation.Element.Control"));
            builder.AddCustomAttributes(typeof(SetFocus), new CategoryAttribute("UI Automation.Element.Control"));
            builder.AddCustomAttributes(typeof(Activate), new CategoryAttribute("UI Automation.Element.Control"));
            builder.AddCustomAttributes(typeof(Highlight), new CategoryAttribute("UI Automation.Element.Control"));
            // The Find string covers nine types, from WaitUiElementAppear to AnchorBase, including
            // ElementScope and GetAncestor.
            builder.AddCustomAttributes(typeof(WaitUiElementAppear), new CategoryAttribute("UI Automation.Element.Find"));
            builder.AddCustomAttributes(typeof(UiElementExists), new CategoryAttribute("UI Automation.Element.Find"));
            builder.AddCustomAttributes(typeof(WaitUiElementVanish), new CategoryAttribute("UI Automation.Element.Find"));
            builder.AddCustomAttributes(typeof(FindRelative), new CategoryAttribute("UI Automation.Element.Find"));
            builder.AddCustomAttributes(typeof(IndicateOnScreen), new CategoryAttribute("UI Automation.Element.Find"));
            builder.AddCustomAttributes(typeof(ElementScope), new CategoryAttribute("UI Automation.Element.Find"));
            builder.AddCustomAttributes(typeof(GetAncestor), new CategoryAttribute("UI Automation.Element.Find"));
            builder.AddCustomAttributes(typeof(FindChildren), new CategoryAttribute("UI Automation.Element.Find"));
            // AnchorBase gets the same Find string as the eight types above it.
            builder.AddCustomAttributes(typeof(AnchorBase), new CategoryAttribute("UI Automation.Element.Find"));
            // UI Automation.Element.Attribute covers five types, from GetAttribute to
            // TakeScreenshot.
            builder.AddCustomAttributes(typeof(GetAttribute), new CategoryAttribute("UI Automation.Element.Attribute"));
            builder.AddCustomAttributes(typeof(WaitAttribute), new CategoryAttribute("UI Automation.Element.Attribute"));
            builder.AddCustomAttributes(typeof(GetPosition), new CategoryAttribute("UI Automation.Element.Attribute"));
            builder.AddCustomAttributes(typeof(SetClippingRegion), new CategoryAttribute("UI Automation.Element.Attribute"));
            builder.AddCustomAttributes(typeof(TakeScreenshot), new CategoryAttribute("UI Automation.Element.Attribute"));
            // Event holds the two element appear and vanish types; the image group below uses the
            // same Event segment under Image instead of Element.
            builder.AddCustomAttributes(typeof(OnUiElementAppear), new CategoryAttribute("UI Automation.Element.Event"));
            builder.AddCustomAttributes(typeof(OnUiElementVanish), new CategoryAttribute("UI Automation.Element.Event"));

            // TEXT
            builder.AddCustomAttributes(typeof(ClickText), new CategoryAttribute("UI Automation.Text.Mouse"));
            // The text group reuses the Mouse segment under UI Automation.Text, so text clicks and
            // element clicks share their last segment but differ in the middle one; here too the
            // double-click entry is a WithBodyFactory type.
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), new CategoryAttribute("UI Automation.Text.Mouse"));
            builder.AddCustomAttributes(typeof(HoverText), new CategoryAttribute("UI Automation.Text.Mouse"));
            builder.AddCustomAttributes(typeof(GetVisibleText), new CategoryAttribute("UI Automation.Text.Screen Scraping"));
            builder.AddCustomAttributes(typeof(GetFullText), new CategoryAttribute("UI Automation.Text.Screen Scraping"));
            builder.AddCustomAttributes(typeof(FindText), new CategoryAttribute("UI Automation.Text.Screen Scraping"));
            // ExtractData is given UI Automation.Text.Screen Scraping here and UI
            // Automation.Browser in the browser group, so the same type appears in two calls with
            // different strings.
            builder.AddCustomAttributes(typeof(ExtractData), new CategoryAttribute("UI Automation.Text.Screen Scraping"));
            builder.AddCustomAttributes(typeof(TextExists), new CategoryAttribute("UI Automation.Text.Find"));

            // OCR
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), new CategoryAttribute("UI Automation.OCR.Mouse"));
            // The OCR group names WithBodyFactory types alongside the plain types ClickOCRText,
            // HoverOCRText, GetOCRText, FindOCRText and OCRTextExists. Each pair, such as
            // ClickOCRTextWithBodyFactory and ClickOCRText, carries the same string, so both forms
            // land in one category; DoubleClickOCRTextWithBodyFactory has no plain partner in this
            // list.
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), new CategoryAttribute("UI Automation.OCR.Mouse"));
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), new CategoryAttribute("UI Automation.OCR.Mouse"));
            builder.AddCustomAttributes(typeof(GetOCRTextWithBodyFactory), new CategoryAttribute("UI Automation.OCR.Screen Scraping"));
            builder.AddCustomAttributes(typeof(FindOCRTextWithBodyFactory), new CategoryAttribute("UI Automation.OCR.Screen Scraping"));
            builder.AddCustomAttributes(typeof(OCRTextExistsWithBodyFactory), new CategoryAttribute("UI Automation.OCR.Find"));
            builder.AddCustomAttributes(typeof(ClickOCRText), new CategoryAttribute("UI Automation.OCR.Mouse"));
            builder.AddCustomAttributes(typeof(HoverOCRText), new CategoryAttribute("UI Automation.OCR.Mouse"));
            builder.AddCustomAttributes(typeof(GetOCRText), new CategoryAttribute("UI Automation.OCR.Screen Scraping"));
            builder.AddCustomAttributes(typeof(FindOCRText), new CategoryAttribute("UI Automation.OCR.Screen Scraping"));
            builder.AddCustomAttributes(typeof(OCRTextExists), new CategoryAttribute("UI Automation.OCR.Find"));
            // This call and the next six, seven types in all, share UI Automation.OCR.Engine, a
            // segment that no other group uses.
            builder.AddCustomAttributes(typeof(MicrosoftOCR), new CategoryAttribute("UI Automation.OCR.Engine"));
            builder.AddCustomAttributes(typeof(GoogleOCR), new CategoryAttribute("UI Automation.OCR.Engine"));
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), new CategoryAttribute("UI Automation.OCR.Engine"));
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), new CategoryAttribute("UI Automation.OCR.Engine"));
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), new CategoryAttribute("UI Automation.OCR.Engine"));
            builder.AddCustomAttributes(typeof(AbbyyOCR), new CategoryAttribute("UI Automation.OCR.Engine"));
            builder.AddCustomAttributes(typeof(NuanceOCR), new CategoryAttribute("UI Automation.OCR.Engine"));

            // IMAGE
            builder.AddCustomAttributes(typeof(ClickImage), new CategoryAttribute("UI Automation.Image.Mouse"));
            // The image group follows the element layout with Mouse, Find and Event segments and
            // adds File; the string UI Automation.Image.File is used only by LoadImage and
            // SaveImage.
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), new CategoryAttribute("UI Automation.Image.Mouse"));
            builder.AddCustomAttributes(typeof(HoverImage), new CategoryAttribute("UI Automation.Image.Mouse"));
            builder.AddCustomAttributes(typeof(LoadImage), new CategoryAttribute("UI Automation.Image.File"));
            builder.AddCustomAttributes(typeof(SaveImage), new CategoryAttribute("UI Automation.Image.File"));
            builder.AddCustomAttributes(typeof(ImageFound), new CategoryAttribute("UI Automation.Image.Find"));
            builder.AddCustomAttributes(typeof(WaitImageAppear), new CategoryAttribute("UI Automation.Image.Find"));
            builder.AddCustomAttributes(typeof(WaitImageVanish), new CategoryAttribute("UI Automation.Image.Find"));
            builder.AddCustomAttributes(typeof(FindImageMatches), new CategoryAttribute("UI Automation.Image.Find"));
            builder.AddCustomAttributes(typeof(OnImageAppear), new CategoryAttribute("UI Automation.Image.Event"));
            builder.AddCustomAttributes(typeof(OnImageVanish), new CategoryAttribute("UI Automation.Image.Event"));

            // BROWSER
            builder.AddCustomAttributes(typeof(BrowserScope), new CategoryAttribute("UI Automation.Browser"));
            // Browser and Window strings have only two segments, so all types in each of these
            // groups share a single category with no action segment under it; the browser group
            // holds eleven types, BrowserScope through RefreshBrowser.
            builder.AddCustomAttributes(typeof(OpenBrowser), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(InjectJsScript), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(SetWebAttribute), new CategoryAttribute("UI Automation.Browser"));
            // This is the second ExtractData call; the first gives it the Screen Scraping string
            // in the text group.
            builder.AddCustomAttributes(typeof(ExtractData), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(NavigateTo), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(CloseTab), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(GoBack), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(GoForward), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(GoHome), new CategoryAttribute("UI Automation.Browser"));
            builder.AddCustomAttributes(typeof(RefreshBrowser), new CategoryAttribute("UI Automation.Browser"));

            // WINDOW
            builder.AddCustomAttributes(typeof(WindowScope), new CategoryAttribute("UI Automation.Window"));
            // The window group has nine types, WindowScope through ShowWindow, all under UI
            // Automation.Window.
            builder.AddCustomAttributes(typeof(GetActiveWindow), new CategoryAttribute("UI Automation.Window"));
            builder.AddCustomAttributes(typeof(CloseWindow), new CategoryAttribute("UI Automation.Window"));
            builder.AddCustomAttributes(typeof(HideWindow), new CategoryAttribute("UI Automation.Window"));
            builder.AddCustomAttributes(typeof(MaximizeWindow), new CategoryAttribute("UI Automation.Window"));
            builder.AddCustomAttributes(typeof(MinimizeWindow), new CategoryAttribute("UI Automation.Window"));
            builder.AddCustomAttributes(typeof(MoveWindow), new CategoryAttribute("UI Automation.Window"));
            builder.AddCustomAttributes(typeof(RestoreWindow), new CategoryAttribute("UI Automation.Window"));
            builder.AddCustomAttributes(typeof(ShowWindow), new CategoryAttribute("UI Automation.Window"));



            // Triggers
            builder.AddCustomAttributes(typeof(MonitorEvents), new CategoryAttribute("User Events"));
            // Triggers sit under a separate top-level string, User Events, rather than under UI
            // Automation. MonitorEvents, GetSourceElement, GetEventInfo<> and ReplayUserEvent use
            // the one-segment string User Events itself, while the trigger types after them add a
            // second segment.
            builder.AddCustomAttributes(typeof(GetSourceElement), new CategoryAttribute("User Events"));
            // GetEventInfo<> is an open generic definition, so the category is attached with no
            // type argument chosen.
            builder.AddCustomAttributes(typeof(GetEventInfo<>), new CategoryAttribute("User Events"));
            builder.AddCustomAttributes(typeof(ReplayUserEvent), new CategoryAttribute("User Events"));
            // Three trigger subcategories follow: System Trigger with three types, Image Trigger
            // with ClickImageTrigger alone, and Element Trigger with ClickTrigger and
            // KeyPressTrigger.
            builder.AddCustomAttributes(typeof(HotkeyTrigger), new CategoryAttribute("User Events.System Trigger"));
            builder.AddCustomAttributes(typeof(SystemTrigger), new CategoryAttribute("User Events.System Trigger"));
            builder.AddCustomAttributes(typeof(MouseTrigger), new CategoryAttribute("User Events.System Trigger"));
            builder.AddCustomAttributes(typeof(ClickImageTrigger), new CategoryAttribute("User Events.Image Trigger"));
            builder.AddCustomAttributes(typeof(ClickTrigger), new CategoryAttribute("User Events.Element Trigger"));
            builder.AddCustomAttributes(typeof(KeyPressTrigger), new CategoryAttribute("User Events.Element Trigger"));

            // Clipboard
            builder.AddCustomAttributes(typeof(GetFromClipboard), new CategoryAttribute("System.Clipboard"));
            // The System top level starts with the clipboard group; each System group uses System
            // plus one segment, for example System.Clipboard for the three clipboard types.
            builder.AddCustomAttributes(typeof(SetToClipboard), new CategoryAttribute("System.Clipboard"));
            builder.AddCustomAttributes(typeof(CopySelectedText), new CategoryAttribute("System.Clipboard"));

            // Applications
            builder.AddCustomAttributes(typeof(OpenApplication), new CategoryAttribute("System.Application"));
            // The calls under the Applications heading use four different strings:
            // System.Application, System.Dialog for Callout, System.Environment for GetPassword
            // and System.PowerShell for InvokePowerShell<>. The string on each line, not the
            // heading, decides the category.
            builder.AddCustomAttributes(typeof(CloseApplication), new CategoryAttribute("System.Application"));
            builder.AddCustomAttributes(typeof(StartProcess), new CategoryAttribute("System.Application"));
            // Callout ends up under System.Dialog with InputDialog, MessageBox, SelectFile and
            // SelectFolder, even though it is listed here.
            builder.AddCustomAttributes(typeof(Callout), new CategoryAttribute("System.Dialog"));
            builder.AddCustomAttributes(typeof(GetPassword), new CategoryAttribute("System.Environment"));
            // InvokePowerShell<> is the only type with System.PowerShell, and like the other
            // generic entries it is named by its open definition.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), new CategoryAttribute("System.PowerShell"));
            builder.AddCustomAttributes(typeof(GetProcesses), new CategoryAttribute("System.Application"));
            builder.AddCustomAttributes(typeof(KillProcess), new CategoryAttribute("System.Application"));

            // File System
            builder.AddCustomAttributes(typeof(CopyFile), new CategoryAttribute("System.File"));
            // The file system group uses one string, System.File, for ten types, including
            // FileChangeTrigger, which is not placed under User Events with the other trigger
            // types.
            builder.AddCustomAttributes(typeof(CreateFile), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(CreateDirectory), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(MoveFile), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(AppendLine), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(PathExists), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(ReadTextFile), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(WriteTextFile), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(FileChangeTrigger), new CategoryAttribute("System.File"));
            builder.AddCustomAttributes(typeof(Delete), new CategoryAttribute("System.File"));

            // User Dialogs
            builder.AddCustomAttributes(typeof(InputDialog), new CategoryAttribute("System.Dialog"));
            builder.AddCustomAttributes(typeof(MessageBox), new CategoryAttribute("System.Dialog"));
            builder.AddCustomAttributes(typeof(SelectFile), new CategoryAttribute("System.Dialog"));
            builder.AddCustomAttributes(typeof(SelectFolder), new CategoryAttribute("System.Dialog"));

            // Environment Options
            builder.AddCustomAttributes(typeof(GetEnvironmentVariable), new CategoryAttribute("System.Environment"));
            // GetEnvironmentVariable, GetEnvironmentFolder and Beep share System.Environment with
            // GetPassword from the applications list, four types in total.
            builder.AddCustomAttributes(typeof(GetEnvironmentFolder), new CategoryAttribute("System.Environment"));
            builder.AddCustomAttributes(typeof(Beep), new CategoryAttribute("System.Environment"));

            // Workflow Invokes
            builder.AddCustomAttributes(typeof(InvokeWorkflowFile), new CategoryAttribute("Workflow.Invoke"));
            // The Workflow top level begins here; Workflow.Invoke covers three invoke types.
            builder.AddCustomAttributes(typeof(InvokeCode), new CategoryAttribute("Workflow.Invoke"));
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), new CategoryAttribute("Workflow.Invoke"));

            // Control Flow
            builder.AddCustomAttributes(typeof(ForEach<>), new CategoryAttribute("Workflow.Control Flow"));
            // Control Flow mixes the open generic definitions ForEach<>, ForEachWithBodyFactory<>,
            // ParallelForEachWithBodyFactory<> and Switch<> with non-generic types. ForEach<> and
            // its WithBodyFactory form get the same string, while for ParallelForEach only the
            // WithBodyFactory form is named.
            builder.AddCustomAttributes(typeof(ForEachWithBodyFactory<>), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(Break), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(RetryScope), new CategoryAttribute("Workflow.Control Flow"));
            // Assign gets the same Workflow.Control Flow string as the loop types; sixteen types
            // in total use it, from ForEach<> to While.
            builder.AddCustomAttributes(typeof(Assign), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(CancellationScope), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(Delay), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(DoWhile), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(If), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(Parallel), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(ParallelForEachWithBodyFactory<>), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(Pick), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(PickBranch), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(Sequence), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(Switch<>), new CategoryAttribute("Workflow.Control Flow"));
            builder.AddCustomAttributes(typeof(While), new CategoryAttribute("Workflow.Control Flow"));

            // Flowchart
            builder.AddCustomAttributes(typeof(Flowchart), new CategoryAttribute("Workflow.Flowchart"));
            // Flowchart, FlowDecision and FlowSwitch<> share Workflow.Flowchart; FlowSwitch<> is
            // again an open generic definition.
            builder.AddCustomAttributes(typeof(FlowDecision), new CategoryAttribute("Workflow.Flowchart"));
            builder.AddCustomAttributes(typeof(FlowSwitch<>), new CategoryAttribute("Workflow.Flowchart"));

            // State Machines
            builder.AddCustomAttributes(typeof(StateMachine), new CategoryAttribute("Workflow.State Machine"));
            builder.AddCustomAttributes(typeof(State), new CategoryAttribute("Workflow.State Machine"));
            // Transition gets just Workflow, one segment shorter than the Workflow.State Machine
            // string given to StateMachine, State and FinalState.
            builder.AddCustomAttributes(typeof(Transition), new CategoryAttribute("Workflow"));
            builder.AddCustomAttributes(typeof(FinalState), new CategoryAttribute("Workflow.State Machine"));

            // Error Handling
            builder.AddCustomAttributes(typeof(Rethrow), new CategoryAttribute("Workflow.Error Handling"));
            // Four types share Workflow.Error Handling: Rethrow, TerminateWorkflow, Throw and
            // TryCatch.
            builder.AddCustomAttributes(typeof(TerminateWorkflow), new CategoryAttribute("Workflow.Error Handling"));
            builder.AddCustomAttributes(typeof(Throw), new CategoryAttribute("Workflow.Error Handling"));
            builder.AddCustomAttributes(typeof(TryCatch), new CategoryAttribute("Workflow.Error Handling"));

            // Checkpoints
            builder.AddCustomAttributes(typeof(CheckTrue), new CategoryAttribute("Workflow.Checkpoint"));
            // CheckTrue and CheckFalse make up Workflow.Checkpoint, the last Workflow string in
            // this method.
            builder.AddCustomAttributes(typeof(CheckFalse), new CategoryAttribute("Workflow.Checkpoint"));


            // Debug
            builder.AddCustomAttributes(typeof(LogMessage), new CategoryAttribute("Programming.Debug"));
            // The Programming top level starts with Debug, six types from LogMessage to WriteLine;
            // Comment and CommentOut share this category with the logging types.
            builder.AddCustomAttributes(typeof(Comment), new CategoryAttribute("Programming.Debug"));
            builder.AddCustomAttributes(typeof(CommentOut), new CategoryAttribute("Programming.Debug"));
            builder.AddCustomAttributes(typeof(AddLogFields), new CategoryAttribute("Programming.Debug"));
            builder.AddCustomAttributes(typeof(RemoveLogFields), new CategoryAttribute("Programming.Debug"));
            builder.AddCustomAttributes(typeof(WriteLine), new CategoryAttribute("Programming.Debug"));

            // Generic Values
            builder.AddCustomAttributes(typeof(FormatValue), new CategoryAttribute("Programming.GenericValue"));

            // Execute
            builder.AddCustomAttributes(typeof(InvokeComMethod), new CategoryAttribute("Programming.Execute"));
            // The Generic Values and Execute groups hold one and two types; FormatValue alone gets
            // Programming.GenericValue, while InvokeComMethod and InvokeMethod share
            // Programming.Execute.
            builder.AddCustomAttributes(typeof(InvokeMethod), new CategoryAttribute("Programming.Execute"));

            // DataTable
            builder.AddCustomAttributes(typeof(AddDataRow), new CategoryAttribute("Programming.DataTable"));
            // Programming.DataTable has twelve types. AddDataColumn<> is generic, and
            // GenerateDataTable is registered both in its plain form and as
            // GenerateDataTableWithBodyFactory, with the same string.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(RemoveDataRow), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(RemoveDataColumn), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(MergeDataTable), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(ClearDataTable), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(BuildDataTable), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(ForEachRow), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(OutputDataTable), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(GetRowItem), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(GenerateDataTable), new CategoryAttribute("Programming.DataTable"));
            builder.AddCustomAttributes(typeof(GenerateDataTableWithBodyFactory), new CategoryAttribute("Programming.DataTable"));

            // String
            builder.AddCustomAttributes(typeof(IsMatch), new CategoryAttribute("Programming.String"));
            // Programming.String covers three types: IsMatch, Matches and Replace.
            builder.AddCustomAttributes(typeof(Matches), new CategoryAttribute("Programming.String"));
            builder.AddCustomAttributes(typeof(Replace), new CategoryAttribute("Programming.String"));

            // Collection
            builder.AddCustomAttributes(typeof(AddToCollection<>), new CategoryAttribute("Programming.Collection"));
            // All four collection types are open generic definitions under Programming.Collection.
            builder.AddCustomAttributes(typeof(ClearCollection<>), new CategoryAttribute("Programming.Collection"));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), new CategoryAttribute("Programming.Collection"));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), new CategoryAttribute("Programming.Collection"));

            // Process
            builder.AddCustomAttributes(typeof(ShouldStop), new CategoryAttribute("Orchestrator.Process"));

            // Queues
            builder.AddCustomAttributes(typeof(AddQueueItem), new CategoryAttribute("Orchestrator.Queues"));
            // Orchestrator is the last top level, and each of its groups uses Orchestrator plus
            // one segment; Queues is the largest, with eight types from AddQueueItem to
            // PostponeTransactionItem.
            builder.AddCustomAttributes(typeof(AddTransactionItem), new CategoryAttribute("Orchestrator.Queues"));
            builder.AddCustomAttributes(typeof(GetQueueItem), new CategoryAttribute("Orchestrator.Queues"));
            builder.AddCustomAttributes(typeof(GetQueueItems), new CategoryAttribute("Orchestrator.Queues"));
            builder.AddCustomAttributes(typeof(DeleteQueueItems), new CategoryAttribute("Orchestrator.Queues"));
            builder.AddCustomAttributes(typeof(SetTransactionStatus), new CategoryAttribute("Orchestrator.Queues"));
            builder.AddCustomAttributes(typeof(SetTransactionProgress), new CategoryAttribute("Orchestrator.Queues"));
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), new CategoryAttribute("Orchestrator.Queues"));

            // Assets
            builder.AddCustomAttributes(typeof(GetRobotAsset), new CategoryAttribute("Orchestrator.Assets"));
            // Orchestrator.Assets holds four types: GetRobotAsset, SetAsset, SetCredential and
            // GetRobotCredential.
            builder.AddCustomAttributes(typeof(SetAsset), new CategoryAttribute("Orchestrator.Assets"));
            builder.AddCustomAttributes(typeof(SetCredential), new CategoryAttribute("Orchestrator.Assets"));
            builder.AddCustomAttributes(typeof(GetRobotCredential), new CategoryAttribute("Orchestrator.Assets"));

            // Alerts
            builder.AddCustomAttributes(typeof(RaiseAlert), new CategoryAttribute("Orchestrator.Alerts"));

            // API
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), new CategoryAttribute("Orchestrator.API"));

            // Jobs
            builder.AddCustomAttributes(typeof(StartJob), new CategoryAttribute("Orchestrator.Jobs"));
            // StartJob, GetJobs and StopJob finish the registrations under Orchestrator.Jobs;
            // giving another type a category takes one more call of this same form with its own
            // string.
            builder.AddCustomAttributes(typeof(GetJobs), new CategoryAttribute("Orchestrator.Jobs"));
            builder.AddCustomAttributes(typeof(StopJob), new CategoryAttribute("Orchestrator.Jobs"));
        }

    }
}
