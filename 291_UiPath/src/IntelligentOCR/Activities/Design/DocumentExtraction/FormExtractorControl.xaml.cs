/*
 * Control with a button that opens the form template manager for the activity behind ModelItem.
 * The click reads PersistenceId from the model item and, if it is missing, shows a message and
 * stops. Otherwise it wraps the model item in a persistence adapter, opens a template storage over
 * it and shows the manager window modally, disposing the storage when the window closes. The
 * adapter maps the serialized templates and settings onto model item properties; reads are direct,
 * and writes run on the dispatcher and then revalidate the workflow.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Validation;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction
{
    /// <summary>
    /// Interaction logic for FormExtractorControl.xaml
    /// </summary>
    public partial class FormExtractorControl : UserControl
    {
        /// <summary>
        /// Created in the constructor and used only to show the missing-id message.
        /// </summary>
        private IDialogService _dialogService;

        /// <summary>
        /// Defaults to null; it must be set before the button is clicked, since the click handler
        /// dereferences it.
        /// </summary>
        public static readonly DependencyProperty ModelItemProperty =
            DependencyProperty.Register("ModelItem", typeof(ModelItem),
                typeof(FormExtractorControl), new PropertyMetadata(null));

        /// <summary>
        /// Passed to the persistence adapter, whose constructor rejects null.
        /// </summary>
        public static readonly DependencyProperty ServiceManagerProperty =
            DependencyProperty.Register("ServiceManager", typeof(ServiceManager),
                typeof(FormExtractorControl), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false and is passed unchanged to the template manager window.
        /// </summary>
        public static readonly DependencyProperty IsSignatureFeatureEnabledProperty =
            DependencyProperty.Register("IsSignatureFeatureEnabled", typeof(bool),
                typeof(FormExtractorControl), new PropertyMetadata(false));
        
        public static readonly DependencyProperty IsHandwritingFeatureEnabledProperty =
            DependencyProperty.Register(nameof(IsHandwritingFeatureEnabled), typeof(bool),
                typeof(FormExtractorControl), new PropertyMetadata(false));

        public ModelItem ModelItem
        {
            get => (ModelItem)GetValue(ModelItemProperty);
            set => SetValue(ModelItemProperty, value);
        }

        public ServiceManager ServiceManager
        {
            get => (ServiceManager)GetValue(ServiceManagerProperty);
            set => SetValue(ServiceManagerProperty, value);
        }
        
        public bool IsSignatureFeatureEnabled
        {
            get => (bool)GetValue(IsSignatureFeatureEnabledProperty);
            set => SetValue(IsSignatureFeatureEnabledProperty, value);
        }
        
        public bool IsHandwritingFeatureEnabled
        {
            get => (bool)GetValue(IsHandwritingFeatureEnabledProperty);
            set => SetValue(IsHandwritingFeatureEnabledProperty, value);
        }

        public FormExtractorControl()
        {
            InitializeComponent();
            _dialogService = new ThemedDialogService();
        }

        private void ManageTemplates_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditionals turn a null property or value into a null id.
            var persistenceId = (string)ModelItem.Properties["PersistenceId"]?.Value?.GetCurrentValue();
            IFormTemplatesPersistenceObject storageObject;

            // A null or empty id shows a message built from the parent-validation text and the
            // scope's display name; no window opens.
            if(string.IsNullOrEmpty(persistenceId))
            {
                var message = string.Format(CultureInfo.CurrentCulture,
                    UiPath_IntelligentOCR_Activities.ValidateParentError,
                    UiPath_IntelligentOCR_Activities.DataExtractionScopeDisplayName);
                _dialogService.ShowMessage(message);
                return;
            }

            storageObject = new FormTemplatesModelItemPersistence(ServiceManager, ModelItem, Dispatcher);

            // ShowDialog blocks, so the storage is disposed only after the manager window closes.
            using(var storage = new FormTemplateStorage(@".local\PositionData", persistenceId, storageObject))
            {
                var manageTemplatesWindow = new TemplateManagerWindow(@"DocumentProcessing\taxonomy.json", storage
                                                                    , IsSignatureFeatureEnabled, IsHandwritingFeatureEnabled);
                // 0.75 and one third are the proportions of this control's size passed to the
                // sizing helper.
                WindowUtils.TrySetWindowProportionalToParentSize(manageTemplatesWindow, this, 0.75, 1.0/3);
                manageTemplatesWindow.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Stores form templates and settings as string properties of the model item, so they are saved
    /// with the workflow.
    /// </summary>
    internal class FormTemplatesModelItemPersistence : IFormTemplatesPersistenceObject
    {
        private readonly ServiceManager _serviceManager;
        private readonly ModelItem _modelItem;
        private readonly Dispatcher _dispatcher;

        public FormTemplatesModelItemPersistence(ServiceManager serviceManager, ModelItem modelItem, Dispatcher dispatcher)
        {
            UiPath.TorvaVio.Utils.Check.NotNull(serviceManager, nameof(serviceManager));
            UiPath.TorvaVio.Utils.Check.NotNull(modelItem, nameof(modelItem));
            UiPath.TorvaVio.Utils.Check.NotNull(dispatcher, nameof(dispatcher));

            _serviceManager = serviceManager;
            _modelItem = modelItem;
            _dispatcher = dispatcher;
        }

        public string SerializedTemplates
        {
            get => GetValue<string>("SerializedTemplates");
            set => SetValue("SerializedTemplates", value);
        }

        public string SerializedSettings
        {
            get => GetValue<string>("SerializedSettings");
            set => SetValue("SerializedSettings", value);
        }
        
        /// <summary>
        /// Casts the current value; a null value gives null for a reference type such as string.
        /// The property itself is not null-checked.
        /// </summary>
        private T GetValue<T>(string propertyName)
        {
            return (T)_modelItem.Properties[propertyName].Value?.GetCurrentValue();
        }

        private void SetValue<T>(string propertyName, T value)
        {
            // Dispatcher.Invoke runs the change synchronously on the dispatcher's thread, so
            // callers on other threads still update the model item there.
            _dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>(_ =>
            {
                _modelItem.Properties[propertyName].SetValue(value);
                // Validation runs after every write, so workflow errors reflect the new value.
                _serviceManager.GetService<ValidationService>().ValidateWorkflow();
            }), null);
        }
    }
}
