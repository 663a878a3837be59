/*
 * Builds one attribute table of workflow-designer metadata for activity types and publishes it to
 * the designer's MetadataStore. Register creates an AttributeTableBuilder and passes it through a
 * fixed series of helpers, each adding one kind of attribute: designers, browsability, display
 * names, categories, editors, custom attributes, descriptions, default generic type arguments and
 * outline-view settings. It then adds a few registrations inline. The builder is the only shared
 * state, so every helper has to run before CreateTable, because the table is taken from whatever
 * the builder holds at that moment.
 */
using System;
using System.Activities.Core.Presentation.Factories;
using System.Activities.Presentation;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.Activities.Presentation.View.OutlineView;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Design;
using UiPath.Core.Activities.Design.Factories;

namespace UiPath.Core.Activities.Design
{
    public partial class DesignerMetadata : IRegisterMetadata
    {
        /// <summary>
        /// Entry point through IRegisterMetadata. All helpers write into the same builder, and
        /// nothing reaches the designer until the table is built and added at the end, so any new
        /// registration must go before CreateTable.
        /// </summary>
        public void Register()
        {
            var builder = new AttributeTableBuilder();

            AddDesignerAttributes(builder);
            AddBrowsableAttribute(builder);
            AddDisplayNameAttribute(builder);
            AddCategoryAttribute(builder);
            AddEditorAttributes(builder);
            AddCustomAttributes(builder);
            AddDescriptionAttributes(builder);
            AddDefaultTypeArgumentAttribute(builder);
            RemoveOutlineVisibilityAttribute(builder);

            // One EditorAttribute instance is shared by both InvokePowerShell<> properties below.
            // Pairing it with DialogPropertyValueEditor makes the property grid edit these values
            // through ArgumentDictionaryEditor in a dialog rather than inline.
            var editorAttribute = new EditorAttribute(typeof(ArgumentDictionaryEditor),typeof(DialogPropertyValueEditor));
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "Parameters", new Attribute[] { editorAttribute });
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "PowerShellVariables", new Attribute[] { editorAttribute });

            // Both types are resolved from assembly-qualified names at runtime instead of with
            // typeof. Type.GetType returns null rather than throwing when a name doesn't resolve,
            // so each string has to match the loaded System.Activities.Presentation assembly
            // exactly.
            Type featureType = Type.GetType("System.Activities.Presentation.FeatureAttribute, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            Type updatableGenericArgumentsFeature = Type.GetType("System.Activities.Presentation.UpdatableGenericArgumentsFeature, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            // Creates a FeatureAttribute whose constructor argument is the
            // UpdatableGenericArgumentsFeature type. The `as Attribute` cast yields null if the
            // created object isn't an Attribute, and that value is then registered on the three
            // generic activities below.
            var updatableArgumentsAttr = System.Activator.CreateInstance(featureType, updatableGenericArgumentsFeature) as Attribute;
            // FlowSwitch<> and Switch<> also receive this feature in
            // AddDefaultTypeArgumentAttribute, from a separately created instance.
            builder.AddCustomAttributes(typeof(FlowSwitch<>), updatableArgumentsAttr);
            builder.AddCustomAttributes(typeof(Switch<>), updatableArgumentsAttr);
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), updatableArgumentsAttr);

            // A property-level registration that puts InputDialog's Result property under the
            // "Output" category in the property grid.
            builder.AddCustomAttributes(typeof(InputDialog), "Result", new Attribute[] { new CategoryAttribute("Output") });
            builder.AddCustomAttributes(typeof(ExecutePowerShell), new Attribute[] { new BrowsableAttribute(false) });
            // Fully qualified so that it targets the framework's ForEach<> and its body factory,
            // not any other ForEach-named type that the using directives bring into scope.
            builder.AddCustomAttributes(typeof(System.Activities.Statements.ForEach<>), new Attribute[] { new BrowsableAttribute(false) });
            builder.AddCustomAttributes(typeof(System.Activities.Core.Presentation.Factories.ForEachWithBodyFactory<>), new Attribute[] { new BrowsableAttribute(false) });
            // CreateTable snapshots the builder's contents, and AddAttributeTable makes the
            // designer see these attributes on later metadata lookups for the listed types.
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }
        /// <summary>
        /// Applies one shared ShowPropertyInOutlineViewAttribute with both flags false to
        /// container-like properties. For example, Flowchart's Nodes and StartNode and RetryScope's
        /// Condition and ActivityBody are not shown as their own nodes, and repeated child nodes
        /// are not shown again, in the outline view.
        /// </summary>
        private void RemoveOutlineVisibilityAttribute(AttributeTableBuilder builder)
        {
            var hideChildrenVisibility = new ShowPropertyInOutlineViewAttribute() { CurrentPropertyVisible = false, DuplicatedChildNodesVisible = false };
            builder.AddCustomAttributes(typeof(Flowchart), "Nodes", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(Flowchart), "StartNode", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(ScopeActivity), "Body", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(OCRElementActivity), "OCREngine", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(OCRTextExists), "OCREngine", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(AnchorBase), "Action", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(AnchorBase), "AnchorProvider", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(MonitorEvents), "Handler", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), "Body", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(OCRTextExists), "OCREngine", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(RetryScope), "Condition", hideChildrenVisibility);
            builder.AddCustomAttributes(typeof(RetryScope), "ActivityBody", hideChildrenVisibility);
        }
        /// <summary>
        /// Overloads without a property name rename the activity type as the designer shows it.
        /// Overloads with a property name, such as "QueueType" below, change only the label in the
        /// property grid, so the real property names used by code and saved workflows stay the
        /// same.
        /// </summary>
        private void AddDisplayNameAttribute(AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(typeof(UiElementExists), new DisplayNameAttribute("Element Exists"));
            builder.AddCustomAttributes(typeof(WaitUiElementAppear), new DisplayNameAttribute("Find Element"));
            builder.AddCustomAttributes(typeof(WaitUiElementVanish), new DisplayNameAttribute("Wait Element Vanish"));
            builder.AddCustomAttributes(typeof(OnUiElementAppear), new DisplayNameAttribute("On Element Appear"));
            builder.AddCustomAttributes(typeof(OnUiElementVanish), new DisplayNameAttribute("On Element Vanish"));
            builder.AddCustomAttributes(typeof(FindRelative), new DisplayNameAttribute("Find Relative Element"));
            builder.AddCustomAttributes(typeof(FindText), new DisplayNameAttribute("Find Text Position"));
            builder.AddCustomAttributes(typeof(TextExists), new DisplayNameAttribute("Text Exists"));
            builder.AddCustomAttributes(typeof(WaitImageAppear), new DisplayNameAttribute("Find Image"));
            builder.AddCustomAttributes(typeof(ImageFound), new DisplayNameAttribute("Image Exists"));
            builder.AddCustomAttributes(typeof(WaitImageVanish), new DisplayNameAttribute("Wait Image Vanish"));
            // These names are placed on the WithBodyFactory types, not on GetOCRText, FindOCRText
            // and the other OCR activities, which AddBrowsableAttribute hides.
            builder.AddCustomAttributes(typeof(GetOCRTextWithBodyFactory), new DisplayNameAttribute("Get OCR Text"));
            builder.AddCustomAttributes(typeof(FindOCRTextWithBodyFactory), new DisplayNameAttribute("Find OCR Text Position"));
            builder.AddCustomAttributes(typeof(ClickOCRTextWithBodyFactory), new DisplayNameAttribute("Click OCR Text"));
            builder.AddCustomAttributes(typeof(DoubleClickOCRTextWithBodyFactory), new DisplayNameAttribute("Double Click OCR Text"));
            builder.AddCustomAttributes(typeof(OCRTextExistsWithBodyFactory), new DisplayNameAttribute("OCR Text Exists"));
            builder.AddCustomAttributes(typeof(HoverOCRTextWithBodyFactory), new DisplayNameAttribute("Hover OCR Text"));
            builder.AddCustomAttributes(typeof(MicrosoftOCR), new DisplayNameAttribute("Microsoft OCR"));
            builder.AddCustomAttributes(typeof(GoogleOCR), new DisplayNameAttribute("Google OCR"));
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), new DisplayNameAttribute("Google Cloud OCR"));
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), new DisplayNameAttribute("Microsoft Cloud OCR"));
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), new DisplayNameAttribute("Abbyy Cloud OCR"));
            builder.AddCustomAttributes(typeof(AbbyyOCR), new DisplayNameAttribute("Abbyy OCR"));
            builder.AddCustomAttributes(typeof(NuanceOCR), new DisplayNameAttribute("Nuance OCR"));
            builder.AddCustomAttributes(typeof(ExtractData), new DisplayNameAttribute("Extract Structured Data"));

            builder.AddCustomAttributes(typeof(DoubleClickWithBodyFactory), new DisplayNameAttribute("Double Click"));
            builder.AddCustomAttributes(typeof(DoubleClickImageWithBodyFactory), new DisplayNameAttribute("Double Click Image"));
            builder.AddCustomAttributes(typeof(DoubleClickTextWithBodyFactory), new DisplayNameAttribute("Double Click Text"));
            builder.AddCustomAttributes(typeof(WindowScope), new DisplayNameAttribute("Attach Window"));
            builder.AddCustomAttributes(typeof(BrowserScope), new DisplayNameAttribute("Attach Browser"));
            builder.AddCustomAttributes(typeof(GetValue), new DisplayNameAttribute("Get Text"));
            builder.AddCustomAttributes(typeof(SetValue), new DisplayNameAttribute("Set Text"));
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), new DisplayNameAttribute("Launch Workflow Interactive"));
            builder.AddCustomAttributes(typeof(ForEachWithBodyFactory<>), new DisplayNameAttribute("For Each"));
            builder.AddCustomAttributes(typeof(ParallelForEachWithBodyFactory<>), new DisplayNameAttribute("Parallel For Each"));
            builder.AddCustomAttributes(typeof(GetRobotAsset), new DisplayNameAttribute("Get Asset"));
            builder.AddCustomAttributes(typeof(GetRobotCredential), new DisplayNameAttribute("Get Credential"));
            builder.AddCustomAttributes(typeof(GetQueueItem), new DisplayNameAttribute("Get Transaction Item"));
            builder.AddCustomAttributes(typeof(AddTransactionItem), new DisplayNameAttribute("Add Transaction Item"));
            // The factory is named "Generate Data Table", while GenerateDataTable itself is hidden
            // in AddBrowsableAttribute.
            builder.AddCustomAttributes(typeof(GenerateDataTableWithBodyFactory), new DisplayNameAttribute("Generate Data Table"));
            builder.AddCustomAttributes(typeof(OrchestratorHttpRequest), new DisplayNameAttribute("Orchestrator HTTP Request"));
            // AddQueueItem and GetQueueItem both show their QueueType property as "QueueName".
            // DeferDate and DueDate appear as "Postpone" and "Deadline" on both queue activities
            // that have them.
            builder.AddCustomAttributes(typeof(AddQueueItem), "QueueType", new DisplayNameAttribute("QueueName"));
            builder.AddCustomAttributes(typeof(GetQueueItem), "QueueType", new DisplayNameAttribute("QueueName"));
            builder.AddCustomAttributes(typeof(AddQueueItem), "DeferDate", new DisplayNameAttribute("Postpone"));
            builder.AddCustomAttributes(typeof(AddQueueItem), "DueDate", new DisplayNameAttribute("Deadline"));
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), "DeferDate", new DisplayNameAttribute("Postpone"));
            builder.AddCustomAttributes(typeof(PostponeTransactionItem), "DueDate", new DisplayNameAttribute("Deadline"));
            builder.AddCustomAttributes(typeof(TextExists), "Result", new DisplayNameAttribute("Exists"));
            builder.AddCustomAttributes(typeof(OCRTextExists), "Result", new DisplayNameAttribute("Exists"));
            builder.AddCustomAttributes(typeof(MessageBox), "Caption", new DisplayNameAttribute("Title"));
            builder.AddCustomAttributes(typeof(MessageBox), "Text", new DisplayNameAttribute("Content"));

            // GetQueueItems and GetJobs both expose a property named Result, and each one gets a
            // label that names what it returns.
            builder.AddCustomAttributes(typeof(GetQueueItems), "Result", new DisplayNameAttribute("QueueItems"));
            builder.AddCustomAttributes(typeof(GetJobs), "Result", new DisplayNameAttribute("Jobs"));
        }

        /// <summary>
        /// DefaultTypeArgumentAttribute gives the designer a type argument to use when a generic
        /// activity is dropped, instead of asking for one. For example, dropping Switch&lt;&gt;
        /// creates Switch&lt;int&gt;, and dropping AddToCollection&lt;&gt; creates
        /// AddToCollection&lt;object&gt;. The feature attribute built here lets that argument be
        /// changed after the activity is placed.
        /// </summary>
        private void AddDefaultTypeArgumentAttribute(AttributeTableBuilder builder)
        {
            // Same name-based lookup as in Register. A separate feature instance is built here, so
            // the two registration sites don't depend on each other.
            Type featureType = Type.GetType("System.Activities.Presentation.FeatureAttribute, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            Type updatableGenericArgumentsFeature = Type.GetType("System.Activities.Presentation.UpdatableGenericArgumentsFeature, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            var updatableArgumentsAttr = System.Activator.CreateInstance(featureType, updatableGenericArgumentsFeature) as Attribute;

            // GetEventInfo<> gets both a default type argument (UiPath.Core.EventInfo) and the
            // updatable-arguments feature, so the user can later replace the default.
            builder.AddCustomAttributes(typeof(GetEventInfo<>), new DefaultTypeArgumentAttribute(typeof(UiPath.Core.EventInfo)));
            builder.AddCustomAttributes(typeof(GetEventInfo<>), updatableArgumentsAttr);
            builder.AddCustomAttributes(typeof(FlowSwitch<>), updatableArgumentsAttr);
            builder.AddCustomAttributes(typeof(Switch<>), updatableArgumentsAttr);
            builder.AddCustomAttributes(typeof(ForEach<>), updatableArgumentsAttr);
            // AddDataColumn<> is set up the same way, with object as its default column type.
            builder.AddCustomAttributes(typeof(AddDataColumn<>), new DefaultTypeArgumentAttribute(typeof(object)));
            builder.AddCustomAttributes(typeof(AddDataColumn<>), updatableArgumentsAttr);
            builder.AddCustomAttributes(typeof(ForEachWithBodyFactory<>), new DefaultTypeArgumentAttribute(typeof(object)));
            // InvokePowerShell<> defaults to PSObject, the general object type of
            // System.Management.Automation, so pipeline output of any kind can be held without
            // choosing a type first.
            builder.AddCustomAttributes(typeof(InvokePowerShell<>), new DefaultTypeArgumentAttribute(typeof(System.Management.Automation.PSObject)));
            builder.AddCustomAttributes(typeof(AddToCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            builder.AddCustomAttributes(typeof(ClearCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            // Switch<> and FlowSwitch<> default to int, and both also carry the
            // updatable-arguments feature from the lines above.
            builder.AddCustomAttributes(typeof(Switch<>), new DefaultTypeArgumentAttribute(typeof(int)));
            builder.AddCustomAttributes(typeof(FlowSwitch<>), new DefaultTypeArgumentAttribute(typeof(int)));
        }

        /// <summary>
        /// BrowsableAttribute(false) on a type hides the whole activity. With a property name, it
        /// hides only that property from the property grid, and the property stays on the activity.
        /// </summary>
        private void AddBrowsableAttribute(AttributeTableBuilder builder)
        {
            // The plain OCR activities are hidden while their WithBodyFactory counterparts keep
            // the visible names set in AddDisplayNameAttribute.
            builder.AddCustomAttributes(typeof(ClickOCRText), new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(FindOCRText), new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(GetOCRText), new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(HoverOCRText), new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(OCRTextExists), new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(SetAttribute<>), new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(GetTransactionItem), new BrowsableAttribute(false));
            // Only the UnSafe property of InvokeWorkflowInteractive is hidden; the activity itself
            // stays visible as "Launch Workflow Interactive".
            builder.AddCustomAttributes(typeof(InvokeWorkflowInteractive), "UnSafe", new BrowsableAttribute(false));
            // Profile is hidden on the three cloud OCR engines, while each engine keeps the
            // display name given to it in AddDisplayNameAttribute.
            builder.AddCustomAttributes(typeof(GoogleCloudOCR), "Profile", new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(MicrosoftCloudOCR), "Profile", new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(AbbyyCloudOCR), "Profile", new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(GenerateDataTable), new BrowsableAttribute(false));
            // NuanceOCR is hidden as a whole type, even though AddDisplayNameAttribute also gives
            // it the name "Nuance OCR".
            builder.AddCustomAttributes(typeof(NuanceOCR), new BrowsableAttribute(false));
        }
    }
}
