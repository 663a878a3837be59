/*
 * Fills an AttributeTableBuilder with attributes that change how activities and their properties
 * appear in the workflow designer, without changing the activity classes. AddCustomAttributes
 * hides properties, sets property-grid categories and marks one argument as required.
 * AddEditorAttributes attaches custom property editors. AddDesignerAttributes picks the visual
 * designer for each activity type. The three static methods share no fields and touch only the
 * builder passed in. One activity type often appears in more than one method, with each entry
 * adding a different kind of attribute.
 */
using System;
using System.Activities;
using System.Activities.Core.Presentation.Factories;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;

namespace UiPath.Core.Activities.Design
{
	public partial class DesignerMetadata : IRegisterMetadata
	{
		/// <summary>
		/// Each call names a member by string, so renaming a property on an activity means updating
		/// the string here as well. BrowsableAttribute(false) keeps a property out of the property
		/// grid, and CategoryAttribute moves it into the named group. When a type is given with no
		/// member name, the attribute applies to the whole type.
		/// </summary>
		public static void AddCustomAttributes(AttributeTableBuilder builder)
		{
			// ContinueOnError is hidden only on ImageFound and UiElementExists. UiElementExists
			// also loses ClippingRegion in the next call. Both types get their designers in
			// AddDesignerAttributes: BaseImageDesigner and BaseTargetDesigner.
			builder.AddCustomAttributes(typeof(ImageFound), "ContinueOnError", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(UiElementExists), "ContinueOnError", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(UiElementExists), "ClippingRegion", new Attribute[] { new BrowsableAttribute(false) });
			// The seven OCR engine activities each hide FilterRegion. The same seven types appear
			// in the EmptyActivity block of AddDesignerAttributes, so adding an engine here means
			// checking that block too.
			builder.AddCustomAttributes(typeof(GoogleOCR), "FilterRegion", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(GoogleCloudOCR), "FilterRegion", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "FilterRegion", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "FilterRegion", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(AbbyyOCR), "FilterRegion", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(MicrosoftOCR), "FilterRegion", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(NuanceOCR), "FilterRegion", new Attribute[] { new BrowsableAttribute(false) });
			// Result is registered on the open generic definition AsyncNativeActivity<> rather
			// than on any closed type. Two calls further down, the same member gets
			// DesignerSerializationVisibility.Hidden. Attributes of different types given in
			// separate calls are both kept, so Result ends up both out of the grid and hidden from
			// designer serialization.
			builder.AddCustomAttributes(typeof(AsyncNativeActivity<>), "Result", new Attribute[] { new BrowsableAttribute(false) });
			// SetTransactionStatus hides AssociatedFilePath here. Its Output property gets the
			// dictionary editor, and the type gets the EmptyActivity designer, in the other two
			// methods.
			builder.AddCustomAttributes(typeof(SetTransactionStatus), "AssociatedFilePath", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(AsyncNativeActivity<>), "Result", new Attribute[] { new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden) });
			// TaskAsyncCodeActivityWithResult<> gets the same pair of Result attributes as
			// AsyncNativeActivity<>, split over two calls in the same way.
			builder.AddCustomAttributes(typeof(TaskAsyncCodeActivityWithResult<>), "Result", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(TaskAsyncCodeActivityWithResult<>), "Result", new Attribute[] { new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden) });
			// ForEachRow hides Values. Its visual designer, ForEachRowDesigner, is set in
			// AddDesignerAttributes.
			builder.AddCustomAttributes(typeof(ForEachRow), "Values", new Attribute[] { new BrowsableAttribute(false) });
			// Result properties that stay visible are grouped under Output. This applies to
			// ElementActivityWithResult<>, the generic Orchestrator client base, OCREngineActivity
			// and InvokeComMethod.
			builder.AddCustomAttributes(typeof(ElementActivityWithResult<>), "Result", new Attribute[] { new CategoryAttribute("Output") });
			// The non-generic BaseOrchestratorClientActivity and its generic form are distinct
			// types with separate table entries. The non-generic one hides Result, while the
			// generic one shows it under Output.
			builder.AddCustomAttributes(typeof(UiPath.Core.Activities.Orchestrator.BaseOrchestratorClientActivity), "Result", new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(UiPath.Core.Activities.Orchestrator.BaseOrchestratorClientActivity<>), "Result", new Attribute[] { new CategoryAttribute("Output") });
			builder.AddCustomAttributes(typeof(OCREngineActivity), "Result", new Attribute[] { new CategoryAttribute("Output") });
			// DisplayName is registered on System.Activities.Activity, the type that declares it,
			// and placed in the Common category.
			builder.AddCustomAttributes(typeof(Activity), "DisplayName", new Attribute[] { new CategoryAttribute("Common") });
			builder.AddCustomAttributes(typeof(InvokeComMethod), "Result", new Attribute[] { new CategoryAttribute("Output") });
			// The next three entries give BrowsableAttribute(false) to whole types rather than to
			// one property. System.Activities.Statements is not imported, so the unqualified
			// ForEach<> cannot be the framework's type; that is why the next line names the
			// framework's ForEach<> in full. ForEachWithBodyFactory<> comes from the imported
			// System.Activities.Core.Presentation.Factories.
			builder.AddCustomAttributes(typeof(ForEach<>), new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(System.Activities.Statements.ForEach<>), new Attribute[] { new BrowsableAttribute(false) });
			builder.AddCustomAttributes(typeof(ForEachWithBodyFactory<>), new Attribute[] { new BrowsableAttribute(false) });
			// RequiredArgumentAttribute marks Values on ForEach<> as a required argument. Unlike
			// the other entries here, which only affect the grid or serialization, this one takes
			// part in workflow validation. The same type also gets ForEachDesigner in
			// AddDesignerAttributes.
			builder.AddCustomAttributes(typeof(ForEach<>), "Values", new Attribute[] { new RequiredArgumentAttribute() });
		}

		/// <summary>
		/// The second EditorAttribute argument is the editor's base type, and it decides how the
		/// editor opens. ExtendedPropertyValueEditor gives an inline editor with an extended view,
		/// DialogPropertyValueEditor opens a dialog, and PropertyValueEditor edits inline only.
		/// When one editor serves several properties, a single attribute instance is built once and
		/// passed to each call.
		/// </summary>
		public static void AddEditorAttributes(AttributeTableBuilder builder)
		{
			// The region editor serves the ClippingRegion properties of Target, ClickTrigger and
			// ClickImageTrigger. It also serves SetClippingRegion's Size, a differently named
			// property on another type.
			var clippingRegionEditor = new EditorAttribute(typeof(RegionEditor), typeof(ExtendedPropertyValueEditor));
			builder.AddCustomAttributes(typeof(Target), "ClippingRegion", new Attribute[] { clippingRegionEditor });
			builder.AddCustomAttributes(typeof(ClickTrigger), "ClippingRegion", new Attribute[] { clippingRegionEditor });
			builder.AddCustomAttributes(typeof(ClickImageTrigger), "ClippingRegion", new Attribute[] { clippingRegionEditor });
			builder.AddCustomAttributes(typeof(SetClippingRegion), "Size", new Attribute[] { clippingRegionEditor });

			// Every Selector property listed gets the same dialog-based SelectorEditor.
			// WindowScope, BrowserScope and OpenApplication also share WindowContainerDesigner in
			// AddDesignerAttributes.
			var selectorEditor = new EditorAttribute(typeof(SelectorEditor), typeof(DialogPropertyValueEditor));
			builder.AddCustomAttributes(typeof(Target), "Selector", new Attribute[] { selectorEditor });
			builder.AddCustomAttributes(typeof(OpenApplication), "Selector", new Attribute[] { selectorEditor });
			builder.AddCustomAttributes(typeof(WindowScope), "Selector", new Attribute[] { selectorEditor });
			builder.AddCustomAttributes(typeof(BrowserScope), "Selector", new Attribute[] { selectorEditor });
			builder.AddCustomAttributes(typeof(FindOCRText), "Selector", new Attribute[] { selectorEditor });
			builder.AddCustomAttributes(typeof(SelectorTriggerActivity), "Selector", new Attribute[] { selectorEditor });

			// dictionaryEditor is created before the two ExtractData entries but first used after
			// them. Those two entries build their own EditorAttribute instances; NextLinkSelector
			// uses the same SelectorEditor and base types as selectorEditor.
			var dictionaryEditor = new EditorAttribute(typeof(ArgumentDictionaryEditor), typeof(DialogPropertyValueEditor));
			// ExtractMetadata is edited as XML in a dialog.
			builder.AddCustomAttributes(typeof(ExtractData), "ExtractMetadata", new Attribute[] { new EditorAttribute(typeof(XmlEditor), typeof(DialogPropertyValueEditor)) });
			builder.AddCustomAttributes(typeof(ExtractData), "NextLinkSelector", new Attribute[] { new EditorAttribute(typeof(SelectorEditor), typeof(DialogPropertyValueEditor)) });
			// ArgumentDictionaryEditor opens as a dialog for each property listed below, whatever
			// its name: Arguments, Fields, ItemInformation, TransactionInformation or Output.
			builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "Arguments", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(InvokeWorkflowFile), "Arguments", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(InvokeCode), "Arguments", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(AddLogFields), "Fields", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(RemoveLogFields), "Fields", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(InvokeComMethod), "Arguments", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(AddQueueItem), "ItemInformation", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(AddTransactionItem), "TransactionInformation", new Attribute[] { dictionaryEditor });
			builder.AddCustomAttributes(typeof(SetTransactionStatus), "Output", new Attribute[] { dictionaryEditor });

			// The last four editors are built inline, one per property. GetPassword's Password
			// editor is the only inline-only editor in this method, because its base type is
			// PropertyValueEditor.
			builder.AddCustomAttributes(typeof(GetPassword), "Password", new Attribute[] { new EditorAttribute(typeof(PasswordEditor), typeof(PropertyValueEditor)) });
			builder.AddCustomAttributes(typeof(FormatValue), "Format", new Attribute[] { new EditorAttribute(typeof(FormatProviderEditor), typeof(DialogPropertyValueEditor)) });
			builder.AddCustomAttributes(typeof(Comment), "Text", new Attribute[] { new EditorAttribute(typeof(TextEditor), typeof(DialogPropertyValueEditor)) });
			// InvokeCode gets two editors: the dictionary editor for Arguments above and
			// CodeEditor for Code. Its designer, InvokeCodeDesigner, is set in
			// AddDesignerAttributes.
			builder.AddCustomAttributes(typeof(InvokeCode), "Code", new Attribute[] { new EditorAttribute(typeof(CodeEditor), typeof(DialogPropertyValueEditor)) });
		}

		/// <summary>
		/// Each DesignerAttribute names the designer type shown for an activity. Designers shared
		/// by a group are created once and reused: BaseTargetDesigner, EmptyActivity,
		/// BaseImageDesigner and DataTableDesigner. Other types get their own designer, and several
		/// designer types still serve more than one activity through separate instances.
		/// </summary>
		public static void AddDesignerAttributes(AttributeTableBuilder builder)
		{
			// Nineteen activities share BaseTargetDesigner through this one attribute.
			// SelectMultipleItems reuses it further down, and ExtractData gets the same designer
			// type through a separate instance.
			var targetActivityDesigner = new DesignerAttribute(typeof(BaseTargetDesigner));
			builder.AddCustomAttributes(typeof(Check), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(Click), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(Hover), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(UiElementExists), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(GetValue), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(Activate), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(GetPosition), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(Highlight), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(SetFocus), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(WaitUiElementAppear), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(WaitUiElementVanish), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(GetAncestor), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(TakeScreenshot), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(FindChildren), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(GetFullText), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(GetVisibleText), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(FindRelative), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(Callout), new Attribute[] { targetActivityDesigner });
			builder.AddCustomAttributes(typeof(TypeSecureText), new Attribute[] { targetActivityDesigner });

			// defaultActivityDesigner is used by the block below. It is also reused later for
			// GetPassword, Break, GenerateDataTable and every activity from CopyFile to the end of
			// the method.
			var defaultActivityDesigner = new DesignerAttribute(typeof(EmptyActivity));
			builder.AddCustomAttributes(typeof(BrowserActivity), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GetFromClipboard), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(IndicateOnScreen), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(CopySelectedText), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(SetClippingRegion), new Attribute[] { defaultActivityDesigner });
			// The seven OCR engine activities, whose FilterRegion is hidden in
			// AddCustomAttributes, take this designer too.
			builder.AddCustomAttributes(typeof(MicrosoftOCR), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GoogleOCR), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GoogleCloudOCR), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(AbbyyCloudOCR), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(AbbyyOCR), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(NuanceOCR), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(BaseWindow), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(ReplayUserEvent), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GetSourceElement), new Attribute[] { defaultActivityDesigner });
			// AddQueueItem, AddTransactionItem and SetTransactionStatus keep this plain designer
			// but get ArgumentDictionaryEditor on a property in AddEditorAttributes.
			builder.AddCustomAttributes(typeof(AddQueueItem), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(AddTransactionItem), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GetQueueItem), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GetQueueItems), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(DeleteQueueItems), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(SetTransactionStatus), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(SetTransactionProgress), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(PostponeTransactionItem), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(ShouldStop), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GetRobotAsset), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(SetAsset), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(SetCredential), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GetRobotCredential), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(StartJob), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(GetJobs), new Attribute[] { defaultActivityDesigner });
			builder.AddCustomAttributes(typeof(StopJob), new Attribute[] { defaultActivityDesigner });

			// BaseImageDesigner is shared by seven image activities. OnImageAppear and
			// OnImageVanish use OnImageDesigner instead, each through its own attribute instance.
			var baseImageActivity = new DesignerAttribute(typeof(BaseImageDesigner));
			builder.AddCustomAttributes(typeof(ClickImage), new Attribute[] { baseImageActivity });
			builder.AddCustomAttributes(typeof(HoverImage), new Attribute[] { baseImageActivity });
			builder.AddCustomAttributes(typeof(ImageFound), new Attribute[] { baseImageActivity });
			builder.AddCustomAttributes(typeof(FindImageMatches), new Attribute[] { baseImageActivity });
			builder.AddCustomAttributes(typeof(WaitImageAppear), new Attribute[] { baseImageActivity });
			builder.AddCustomAttributes(typeof(WaitImageVanish), new Attribute[] { baseImageActivity });
			builder.AddCustomAttributes(typeof(ClickImageTrigger), new Attribute[] { baseImageActivity });
			builder.AddCustomAttributes(typeof(OnImageAppear), new Attribute[] { new DesignerAttribute(typeof(OnImageDesigner)) });
			builder.AddCustomAttributes(typeof(OnImageVanish), new Attribute[] { new DesignerAttribute(typeof(OnImageDesigner)) });

			builder.AddCustomAttributes(typeof(SaveImage), new Attribute[] { new DesignerAttribute(typeof(SaveImageDesigner)) });
			builder.AddCustomAttributes(typeof(LoadImage), new Attribute[] { new DesignerAttribute(typeof(LoadImageDesigner)) });
			builder.AddCustomAttributes(typeof(SelectItem), new Attribute[] { new DesignerAttribute(typeof(SelectDesigner)) });
			// SelectMultipleItems reuses targetActivityDesigner, while SelectItem above has its
			// own SelectDesigner.
			builder.AddCustomAttributes(typeof(SelectMultipleItems), new Attribute[] { targetActivityDesigner });

			// This entry creates a new DesignerAttribute for BaseTargetDesigner rather than
			// reusing targetActivityDesigner. The designer type is the same either way.
			builder.AddCustomAttributes(typeof(ExtractData), new Attribute[] { new DesignerAttribute(typeof(BaseTargetDesigner)) });
			builder.AddCustomAttributes(typeof(ClickTrigger), new Attribute[] { new DesignerAttribute(typeof(ClickTriggerDesigner)) });
			builder.AddCustomAttributes(typeof(KeyPressTrigger), new Attribute[] { new DesignerAttribute(typeof(KeypressTriggerDesigner)) });
			builder.AddCustomAttributes(typeof(ElementScope), new Attribute[] { new DesignerAttribute(typeof(ContainerElementDesigner)) });
			builder.AddCustomAttributes(typeof(WindowScope), new Attribute[] { new DesignerAttribute(typeof(WindowContainerDesigner)) });
			builder.AddCustomAttributes(typeof(GetActiveWindow), new Attribute[] { new DesignerAttribute(typeof(GetActiveWindowDesigner)) });
			builder.AddCustomAttributes(typeof(AnchorBase), new Attribute[] { new DesignerAttribute(typeof(AnchoreBaseDesigner)) });
			// FindOCRTextDesigner serves four OCR text activities. FindStringDesigner below serves
			// ClickText, HoverText, FindText and TextExists in the same way.
			builder.AddCustomAttributes(typeof(FindOCRText), new Attribute[] { new DesignerAttribute(typeof(FindOCRTextDesigner)) });
			builder.AddCustomAttributes(typeof(ClickOCRText), new Attribute[] { new DesignerAttribute(typeof(FindOCRTextDesigner)) });
			builder.AddCustomAttributes(typeof(HoverOCRText), new Attribute[] { new DesignerAttribute(typeof(FindOCRTextDesigner)) });
			builder.AddCustomAttributes(typeof(OCRTextExists), new Attribute[] { new DesignerAttribute(typeof(FindOCRTextDesigner)) });
			// GetAttribute uses GetValueDesigner, which differs from the BaseTargetDesigner that
			// GetValue itself gets above.
			builder.AddCustomAttributes(typeof(GetAttribute), new Attribute[] { new DesignerAttribute(typeof(GetValueDesigner)) });
			builder.AddCustomAttributes(typeof(WaitAttribute), new Attribute[] { new DesignerAttribute(typeof(WaitAttributeDesigner)) });
			builder.AddCustomAttributes(typeof(OnUiElementAppear), new Attribute[] { new DesignerAttribute(typeof(OnElementDesigner)) });
			builder.AddCustomAttributes(typeof(OnUiElementVanish), new Attribute[] { new DesignerAttribute(typeof(OnElementDesigner)) });
			builder.AddCustomAttributes(typeof(SendHotkey), new Attribute[] { new DesignerAttribute(typeof(SendHotkeyDesigner)) });
			builder.AddCustomAttributes(typeof(TypeInto), new Attribute[] { new DesignerAttribute(typeof(WriteTextDesigner)) });
			builder.AddCustomAttributes(typeof(SetValue), new Attribute[] { new DesignerAttribute(typeof(SetValueOfDesigner)) });
			builder.AddCustomAttributes(typeof(ClickText), new Attribute[] { new DesignerAttribute(typeof(FindStringDesigner)) });
			builder.AddCustomAttributes(typeof(HoverText), new Attribute[] { new DesignerAttribute(typeof(FindStringDesigner)) });
			builder.AddCustomAttributes(typeof(FindText), new Attribute[] { new DesignerAttribute(typeof(FindStringDesigner)) });
			builder.AddCustomAttributes(typeof(TextExists), new Attribute[] { new DesignerAttribute(typeof(FindStringDesigner)) });
			builder.AddCustomAttributes(typeof(GetOCRText), new Attribute[] { new DesignerAttribute(typeof(GetOCRTextDesigner)) });

			builder.AddCustomAttributes(typeof(NavigateTo), new Attribute[] { new DesignerAttribute(typeof(NavigateDesigner)) });
			builder.AddCustomAttributes(typeof(OpenBrowser), new Attribute[] { new DesignerAttribute(typeof(OpenPageDesigner)) });
			// BrowserScope shares WindowContainerDesigner with WindowScope and OpenApplication.
			// All three also get SelectorEditor on Selector in AddEditorAttributes.
			builder.AddCustomAttributes(typeof(BrowserScope), new Attribute[] { new DesignerAttribute(typeof(WindowContainerDesigner)) });
			builder.AddCustomAttributes(typeof(SetWebAttribute), new Attribute[] { new DesignerAttribute(typeof(SetHTMLAttributeDesigner)) });

			builder.AddCustomAttributes(typeof(OpenApplication), new Attribute[] { new DesignerAttribute(typeof(WindowContainerDesigner)) });
			builder.AddCustomAttributes(typeof(StartProcess), new Attribute[] { new DesignerAttribute(typeof(StartApplicationDesigner)) });
			builder.AddCustomAttributes(typeof(CloseApplication), new Attribute[] { new DesignerAttribute(typeof(CloseApplcationDesigner)) });
			builder.AddCustomAttributes(typeof(CloseWindow), new Attribute[] { new DesignerAttribute(typeof(CloseWindowDesigner)) });
			builder.AddCustomAttributes(typeof(SetToClipboard), new Attribute[] { new DesignerAttribute(typeof(SetTextToClipboardDesigner)) });

			builder.AddCustomAttributes(typeof(InjectJsScript), new Attribute[] { new DesignerAttribute(typeof(InjectJSScriptDesigner)) });

			builder.AddCustomAttributes(typeof(MonitorEvents), new Attribute[] { new DesignerAttribute(typeof(MonitorEventsDesigner)) });
			builder.AddCustomAttributes(typeof(HotkeyTrigger), new Attribute[] { new DesignerAttribute(typeof(KeyTriggerDesigner)) });
			builder.AddCustomAttributes(typeof(MouseTrigger), new Attribute[] { new DesignerAttribute(typeof(MouseTriggerDesigner)) });

			// InvokeWorkflowFile and InvokeWorkflowInteractive share
			// InvokeWorkflowInteractiveDesigner. In AddEditorAttributes they also share the
			// dictionary editor for Arguments.
			builder.AddCustomAttributes(typeof(InvokeWorkflowFile), new Attribute[] { new DesignerAttribute(typeof(InvokeWorkflowInteractiveDesigner)) });
			builder.AddCustomAttributes(typeof(InvokeCode), new Attribute[] { new DesignerAttribute(typeof(InvokeCodeDesigner)) });
			builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), new Attribute[] { new DesignerAttribute(typeof(InvokeWorkflowInteractiveDesigner)) });
			builder.AddCustomAttributes(typeof(CommentOut), new Attribute[] { new DesignerAttribute(typeof(CommentOutDesigner)) });
			// The attribute is passed without an array. The params Attribute[] parameter of
			// AddCustomAttributes wraps it, so this registers exactly like the array form used
			// elsewhere.
			builder.AddCustomAttributes(typeof(GetPassword), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(InvokeComMethod), new Attribute[] { new DesignerAttribute(typeof(InvokeComMethodDesigner)) });
			builder.AddCustomAttributes(typeof(LogMessage), new Attribute[] { new DesignerAttribute(typeof(LogDesigner)) });
			builder.AddCustomAttributes(typeof(Comment), new Attribute[] { new DesignerAttribute(typeof(CommentDesigner)) });

			// ForEach<> gets ForEachDesigner here. This is in addition to the type-level
			// BrowsableAttribute(false) and the required Values argument set in
			// AddCustomAttributes.
			builder.AddCustomAttributes(typeof(ForEach<>), new Attribute[] { new DesignerAttribute(typeof(ForEachDesigner)) });
			builder.AddCustomAttributes(typeof(FormatValue), new Attribute[] { new DesignerAttribute(typeof(SetFormatDesigner)) });

			builder.AddCustomAttributes(typeof(Break), new Attribute[] { defaultActivityDesigner });
			// CheckTrue and CheckFalse share CheckDesigner, each through a separate instance.
			builder.AddCustomAttributes(typeof(CheckTrue), new Attribute[] { new DesignerAttribute(typeof(CheckDesigner)) });
			builder.AddCustomAttributes(typeof(CheckFalse), new Attribute[] { new DesignerAttribute(typeof(CheckDesigner)) });
			builder.AddCustomAttributes(typeof(RetryScope), new Attribute[] { new DesignerAttribute(typeof(RetryDesigner)) });

			// DataTableDesigner is shared by seven activities, including the open generic
			// AddDataColumn<>. GetRowItem, BuildDataTable and ForEachRow each get a designer of
			// their own.
			var defaultDataTableActivity = new DesignerAttribute(typeof(DataTableDesigner));
			builder.AddCustomAttributes(typeof(AddDataRow), new Attribute[] { defaultDataTableActivity });
			builder.AddCustomAttributes(typeof(AddDataColumn<>), new Attribute[] { defaultDataTableActivity });
			builder.AddCustomAttributes(typeof(RemoveDataRow), new Attribute[] { defaultDataTableActivity });
			builder.AddCustomAttributes(typeof(RemoveDataColumn), new Attribute[] { defaultDataTableActivity });
			builder.AddCustomAttributes(typeof(MergeDataTable), new Attribute[] { defaultDataTableActivity });
			builder.AddCustomAttributes(typeof(ClearDataTable), new Attribute[] { defaultDataTableActivity });
			builder.AddCustomAttributes(typeof(OutputDataTable), new Attribute[] { defaultDataTableActivity });
			builder.AddCustomAttributes(typeof(GetRowItem), new Attribute[] { new DesignerAttribute(typeof(GetRowItemDesigner)) });
			builder.AddCustomAttributes(typeof(BuildDataTable), new Attribute[] { new DesignerAttribute(typeof(BuildDataTableDesigner)) });
			builder.AddCustomAttributes(typeof(ForEachRow), new Attribute[] { new DesignerAttribute(typeof(ForEachRowDesigner)) });
			builder.AddCustomAttributes(typeof(GenerateDataTable), defaultActivityDesigner);

			builder.AddCustomAttributes(typeof(GetEnvironmentFolder), new Attribute[] { new DesignerAttribute(typeof(GetEnvironmentFolderDesigner)) });
			builder.AddCustomAttributes(typeof(GetEnvironmentVariable), new Attribute[] { new DesignerAttribute(typeof(GetEnvironmentVariableDesigner)) });
			builder.AddCustomAttributes(typeof(InputDialog), new Attribute[] { new DesignerAttribute(typeof(InputDesigner)) });
			builder.AddCustomAttributes(typeof(MessageBox), new Attribute[] { new DesignerAttribute(typeof(ShowMessageBoxDesign)) });
			// WriteTextFile and AppendLine share WriteTextFileDesigner.
			builder.AddCustomAttributes(typeof(WriteTextFile), new Attribute[] { new DesignerAttribute(typeof(WriteTextFileDesigner)) });
			builder.AddCustomAttributes(typeof(AppendLine), new Attribute[] { new DesignerAttribute(typeof(WriteTextFileDesigner)) });
			builder.AddCustomAttributes(typeof(ReadTextFile), new Attribute[] { new DesignerAttribute(typeof(ReadTextFileDesigner)) });
			builder.AddCustomAttributes(typeof(PathExists), new Attribute[] { new DesignerAttribute(typeof(CheckPathExistsDesigner)) });
			// InvokePowerShell<> is registered on its open generic definition, like the other
			// generic types in this file.
			builder.AddCustomAttributes(typeof(InvokePowerShell<>), new Attribute[] { new DesignerAttribute(typeof(InvokePowerShellDesigner)) });
			// From here to the end, each entry reuses defaultActivityDesigner in the params form,
			// without an array.
			builder.AddCustomAttributes(typeof(CopyFile), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(CreateDirectory), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(CreateFile), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(FileChangeTrigger), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(MoveFile), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(SelectFile), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(SelectFolder), defaultActivityDesigner);

			builder.AddCustomAttributes(typeof(Matches), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(IsMatch), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(Replace), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(Beep), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(KillProcess), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(GetProcesses), defaultActivityDesigner);
			builder.AddCustomAttributes(typeof(RaiseAlert), defaultActivityDesigner);
		}
	}
}
