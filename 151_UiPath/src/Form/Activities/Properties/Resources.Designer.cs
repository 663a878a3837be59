using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace UiPath.Form.Activities.Properties
{
    internal class Resources : UiPath_Form_Activities
    {
      
    }

    [DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    public class UiPath_Form_Activities
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal UiPath_Form_Activities()
        {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Form.Activities.Properties.UiPath.Form.Activities", typeof(UiPath_Form_Activities).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string ButtonKeyDescription
        {
            get
            {
                return ResourceManager.GetString("ButtonKeyDescription", resourceCulture);
            }
        }
        
        public static string ButtonKeyDisplayName
        {
            get
            {
                return ResourceManager.GetString("ButtonKeyDisplayName", resourceCulture);
            }
        }
        
        public static string ChildActivityDoBlockDisplayName
        {
            get
            {
                return ResourceManager.GetString("ChildActivityDoBlockDisplayName", resourceCulture);
            }
        }
        
        public static string Common
        {
            get
            {
                return ResourceManager.GetString("Common", resourceCulture);
            }
        }
        
        public static string CreateFormCategory
        {
            get
            {
                return ResourceManager.GetString("CreateFormCategory", resourceCulture);
            }
        }
        
        public static string DataBinding
        {
            get
            {
                return ResourceManager.GetString("DataBinding", resourceCulture);
            }
        }
        
        public static string DataTable
        {
            get
            {
                return ResourceManager.GetString("DataTable", resourceCulture);
            }
        }
        
        public static string DebugCategory
        {
            get
            {
                return ResourceManager.GetString("DebugCategory", resourceCulture);
            }
        }
        
        public static string DevToolsDescription
        {
            get
            {
                return ResourceManager.GetString("DevToolsDescription", resourceCulture);
            }
        }
        
        public static string DevToolsDisplayName
        {
            get
            {
                return ResourceManager.GetString("DevToolsDisplayName", resourceCulture);
            }
        }
        
        public static string DisableMaximizeButton
        {
            get
            {
                return ResourceManager.GetString("DisableMaximizeButton", resourceCulture);
            }
        }
        
        public static string DisableMaximizeButtonDisplayName
        {
            get
            {
                return ResourceManager.GetString("DisableMaximizeButtonDisplayName", resourceCulture);
            }
        }
        
        public static string DisableMinimizeButton
        {
            get
            {
                return ResourceManager.GetString("DisableMinimizeButton", resourceCulture);
            }
        }
        
        public static string DisableMinimizeButtonDisplayName
        {
            get
            {
                return ResourceManager.GetString("DisableMinimizeButtonDisplayName", resourceCulture);
            }
        }
        
        public static string DisableSanitize
        {
            get
            {
                return ResourceManager.GetString("DisableSanitize", resourceCulture);
            }
        }
        
        public static string DisableSanitizeDisplayName
        {
            get
            {
                return ResourceManager.GetString("DisableSanitizeDisplayName", resourceCulture);
            }
        }
        
        public static string Dismissed
        {
            get
            {
                return ResourceManager.GetString("Dismissed", resourceCulture);
            }
        }
        
        public static string DismissedDisplayName
        {
            get
            {
                return ResourceManager.GetString("DismissedDisplayName", resourceCulture);
            }
        }
        
        public static string EnableAccessibility
        {
            get
            {
                return ResourceManager.GetString("EnableAccessibility", resourceCulture);
            }
        }
        
        public static string EnableAccessibilityDescription
        {
            get
            {
                return ResourceManager.GetString("EnableAccessibilityDescription", resourceCulture);
            }
        }
        
        public static string FolderPath
        {
            get
            {
                return ResourceManager.GetString("FolderPath", resourceCulture);
            }
        }
        
        public static string FolderPathDisplayName
        {
            get
            {
                return ResourceManager.GetString("FolderPathDisplayName", resourceCulture);
            }
        }
        
        public static string Format
        {
            get
            {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string FormFieldsCollection
        {
            get
            {
                return ResourceManager.GetString("FormFieldsCollection", resourceCulture);
            }
        }
        
        public static string FormFieldsCollectionDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormFieldsCollectionDisplayName", resourceCulture);
            }
        }
        
        public static string FormFieldsInputData
        {
            get
            {
                return ResourceManager.GetString("FormFieldsInputData", resourceCulture);
            }
        }
        
        public static string FormFieldsInputDataDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormFieldsInputDataDisplayName", resourceCulture);
            }
        }
        
        public static string FormFieldsOutputData
        {
            get
            {
                return ResourceManager.GetString("FormFieldsOutputData", resourceCulture);
            }
        }
        
        public static string FormFieldsOutputDataDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormFieldsOutputDataDisplayName", resourceCulture);
            }
        }
        
        public static string FormHeight
        {
            get
            {
                return ResourceManager.GetString("FormHeight", resourceCulture);
            }
        }
        
        public static string FormHeightDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormHeightDisplayName", resourceCulture);
            }
        }
        
        public static string FormName
        {
            get
            {
                return ResourceManager.GetString("FormName", resourceCulture);
            }
        }
        
        public static string FormNameDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormNameDisplayName", resourceCulture);
            }
        }
        
        public static string FormOptionsCategory
        {
            get
            {
                return ResourceManager.GetString("FormOptionsCategory", resourceCulture);
            }
        }
        
        public static string FormProcessIdDescription
        {
            get
            {
                return ResourceManager.GetString("FormProcessIdDescription", resourceCulture);
            }
        }
        
        public static string FormProcessIdDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormProcessIdDisplayName", resourceCulture);
            }
        }
        
        public static string FormSchema
        {
            get
            {
                return ResourceManager.GetString("FormSchema", resourceCulture);
            }
        }
        
        public static string FormSchemaDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormSchemaDisplayName", resourceCulture);
            }
        }
        
        public static string FormTheme
        {
            get
            {
                return ResourceManager.GetString("FormTheme", resourceCulture);
            }
        }
        
        public static string FormThemeDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormThemeDisplayName", resourceCulture);
            }
        }
        
        public static string FormTitle
        {
            get
            {
                return ResourceManager.GetString("FormTitle", resourceCulture);
            }
        }
        
        public static string FormTitleDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormTitleDisplayName", resourceCulture);
            }
        }
        
        public static string FormWidth
        {
            get
            {
                return ResourceManager.GetString("FormWidth", resourceCulture);
            }
        }
        
        public static string FormWidthDisplayName
        {
            get
            {
                return ResourceManager.GetString("FormWidthDisplayName", resourceCulture);
            }
        }
        
        public static string GenerateInputFields
        {
            get
            {
                return ResourceManager.GetString("GenerateInputFields", resourceCulture);
            }
        }
        
        public static string GenerateInputFieldsDisplayName
        {
            get
            {
                return ResourceManager.GetString("GenerateInputFieldsDisplayName", resourceCulture);
            }
        }
        
        public static string IconPath
        {
            get
            {
                return ResourceManager.GetString("IconPath", resourceCulture);
            }
        }
        
        public static string IconPathDisplayName
        {
            get
            {
                return ResourceManager.GetString("IconPathDisplayName", resourceCulture);
            }
        }
        
        public static string Input
        {
            get
            {
                return ResourceManager.GetString("Input", resourceCulture);
            }
        }
        
        public static string IsReadOnly
        {
            get
            {
                return ResourceManager.GetString("IsReadOnly", resourceCulture);
            }
        }
        
        public static string IsReadOnlyDisplayName
        {
            get
            {
                return ResourceManager.GetString("IsReadOnlyDisplayName", resourceCulture);
            }
        }
        
        public static string LocalCSSFilePath
        {
            get
            {
                return ResourceManager.GetString("LocalCSSFilePath", resourceCulture);
            }
        }
        
        public static string LocalCSSFilePathDisplayName
        {
            get
            {
                return ResourceManager.GetString("LocalCSSFilePathDisplayName", resourceCulture);
            }
        }
        
        public static string MaxColumnsForSchemaGeneration
        {
            get
            {
                return ResourceManager.GetString("MaxColumnsForSchemaGeneration", resourceCulture);
            }
        }
        
        public static string MaxColumnsForSchemaGenerationDisplayName
        {
            get
            {
                return ResourceManager.GetString("MaxColumnsForSchemaGenerationDisplayName", resourceCulture);
            }
        }
        
        public static string Output
        {
            get
            {
                return ResourceManager.GetString("Output", resourceCulture);
            }
        }
        
        public static string ProcessIdDescription
        {
            get
            {
                return ResourceManager.GetString("ProcessIdDescription", resourceCulture);
            }
        }
        
        public static string ProcessIdDisplayName
        {
            get
            {
                return ResourceManager.GetString("ProcessIdDisplayName", resourceCulture);
            }
        }
        
        public static string RunDoBlockFirst
        {
            get
            {
                return ResourceManager.GetString("RunDoBlockFirst", resourceCulture);
            }
        }
        
        public static string RunDoBlockFirstDisplayName
        {
            get
            {
                return ResourceManager.GetString("RunDoBlockFirstDisplayName", resourceCulture);
            }
        }
        
        public static string RunInIsolatedMode
        {
            get
            {
                return ResourceManager.GetString("RunInIsolatedMode", resourceCulture);
            }
        }
        
        public static string RunInIsolatedModeDisplayName
        {
            get
            {
                return ResourceManager.GetString("RunInIsolatedModeDisplayName", resourceCulture);
            }
        }
        
        public static string SelectedButton
        {
            get
            {
                return ResourceManager.GetString("SelectedButton", resourceCulture);
            }
        }
        
        public static string SelectedButtonDisplayName
        {
            get
            {
                return ResourceManager.GetString("SelectedButtonDisplayName", resourceCulture);
            }
        }
        
        public static string StartAsMinimized
        {
            get
            {
                return ResourceManager.GetString("StartAsMinimized", resourceCulture);
            }
        }
        
        public static string StartAsMinimizedDisplayName
        {
            get
            {
                return ResourceManager.GetString("StartAsMinimizedDisplayName", resourceCulture);
            }
        }
        
        public static string StartFormCategory
        {
            get
            {
                return ResourceManager.GetString("StartFormCategory", resourceCulture);
            }
        }
        
        public static string Timeout
        {
            get
            {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        public static string TimeoutDescription
        {
            get
            {
                return ResourceManager.GetString("TimeoutDescription", resourceCulture);
            }
        }
        
        public static string WindowPositionLeft
        {
            get
            {
                return ResourceManager.GetString("WindowPositionLeft", resourceCulture);
            }
        }
        
        public static string WindowPositionLeftDisplayName
        {
            get
            {
                return ResourceManager.GetString("WindowPositionLeftDisplayName", resourceCulture);
            }
        }
        
        public static string WindowPositionTop
        {
            get
            {
                return ResourceManager.GetString("WindowPositionTop", resourceCulture);
            }
        }
        
        public static string WindowPositionTopDisplayName
        {
            get
            {
                return ResourceManager.GetString("WindowPositionTopDisplayName", resourceCulture);
            }
        }
    }
}
