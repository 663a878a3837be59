using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace UiPath.Integration.OfficeExtensions.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("UiPath.Integration.OfficeExtensions.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Enum_Office2003 => ResourceManager.GetString("Enum_Office2003", resourceCulture);

        public static string Enum_Office2007 => ResourceManager.GetString("Enum_Office2007", resourceCulture);

        public static string Enum_Office2010 => ResourceManager.GetString("Enum_Office2010", resourceCulture);

        public static string Enum_Office2013 => ResourceManager.GetString("Enum_Office2013", resourceCulture);

        public static string Enum_Office2016_2019_365 => ResourceManager.GetString("Enum_Office2016_2019_365", resourceCulture);

        public static string Enum_Office97 => ResourceManager.GetString("Enum_Office97", resourceCulture);

        public static string Enum_Office98 => ResourceManager.GetString("Enum_Office98", resourceCulture);

        public static string Enum_OfficeXP => ResourceManager.GetString("Enum_OfficeXP", resourceCulture);

        public static string Enum_x64 => ResourceManager.GetString("Enum_x64", resourceCulture);

        public static string Enum_x86 => ResourceManager.GetString("Enum_x86", resourceCulture);

        public static string ExcelInteropRepair_GenerateScript_ActionsPerformed => ResourceManager.GetString("ExcelInteropRepair_GenerateScript_ActionsPerformed", resourceCulture);

        public static string ExcelInteropRepair_GenerateScript_NoActions => ResourceManager.GetString("ExcelInteropRepair_GenerateScript_NoActions", resourceCulture);

        public static string ExcelInteropRepair_GenerateScript_StartMessage => ResourceManager.GetString("ExcelInteropRepair_GenerateScript_StartMessage", resourceCulture);

        public static string ExcelInteropRepair_WriteExecutionPlanToConsole_ActionsPerformed => ResourceManager.GetString("ExcelInteropRepair_WriteExecutionPlanToConsole_ActionsPerformed", resourceCulture);

        public static string ExcelInteropRepair_WriteExecutionPlanToConsole_NoActions => ResourceManager.GetString("ExcelInteropRepair_WriteExecutionPlanToConsole_NoActions", resourceCulture);

        public static string ExcelInteropRepair_WriteExecutionPlanToConsole_StartMessage => ResourceManager.GetString("ExcelInteropRepair_WriteExecutionPlanToConsole_StartMessage", resourceCulture);

        public static string ExcelRepair_Skype2016InstalledWarning => ResourceManager.GetString("ExcelRepair_Skype2016InstalledWarning", resourceCulture);

        public static string InteropRepair_CannotFindTypeLibKeyTemplate => ResourceManager.GetString("InteropRepair_CannotFindTypeLibKeyTemplate", resourceCulture);

        public static string InteropRepair_GenerateScript_StartMessage_Template => ResourceManager.GetString("InteropRepair_GenerateScript_StartMessage_Template", resourceCulture);

        public static string InteropRepair_WriteExecutionPlanToConsole_StartMessage_Template => ResourceManager.GetString("InteropRepair_WriteExecutionPlanToConsole_StartMessage_Template", resourceCulture);

        public static string OfficeRepairWindow_Button_Browse => ResourceManager.GetString("OfficeRepairWindow_Button_Browse", resourceCulture);

        public static string OfficeRepairWindow_Button_GenerateRegFile => ResourceManager.GetString("OfficeRepairWindow_Button_GenerateRegFile", resourceCulture);

        public static string OfficeRepairWindow_Button_GenerateRepairPlan => ResourceManager.GetString("OfficeRepairWindow_Button_GenerateRepairPlan", resourceCulture);

        public static string OfficeRepairWindow_Button_RunRepairActions => ResourceManager.GetString("OfficeRepairWindow_Button_RunRepairActions", resourceCulture);

        public static string OfficeRepairWindow_Label_Bitness => ResourceManager.GetString("OfficeRepairWindow_Label_Bitness", resourceCulture);

        public static string OfficeRepairWindow_Label_FilePath => ResourceManager.GetString("OfficeRepairWindow_Label_FilePath", resourceCulture);

        public static string OfficeRepairWindow_Label_Version => ResourceManager.GetString("OfficeRepairWindow_Label_Version", resourceCulture);

        public static string OfficeRepairWindow_Message_ScriptExecuted => ResourceManager.GetString("OfficeRepairWindow_Message_ScriptExecuted", resourceCulture);

        public static string OfficeRepairWindow_MessageError_Title => ResourceManager.GetString("OfficeRepairWindow_MessageError_Title", resourceCulture);

        public static string OfficeRepairWindow_SelectValues => ResourceManager.GetString("OfficeRepairWindow_SelectValues", resourceCulture);

        public static string OfficeRepairWindow_TopMessage => ResourceManager.GetString("OfficeRepairWindow_TopMessage", resourceCulture);

        public static string OfficeRepairWindow_Window_Title => ResourceManager.GetString("OfficeRepairWindow_Window_Title", resourceCulture);

        public static string OutlookRepairWindow_Label_Bitness => ResourceManager.GetString("OutlookRepairWindow_Label_Bitness", resourceCulture);

        public static string OutlookRepairWindow_Label_FilePath => ResourceManager.GetString("OutlookRepairWindow_Label_FilePath", resourceCulture);

        public static string OutlookRepairWindow_Label_Version => ResourceManager.GetString("OutlookRepairWindow_Label_Version", resourceCulture);

        public static string OutlookRepairWindow_TopMessage => ResourceManager.GetString("OutlookRepairWindow_TopMessage", resourceCulture);

        public static string PowerPoint_RepairWindow_Label_FilePath => ResourceManager.GetString("PowerPoint RepairWindow_Label_FilePath", resourceCulture);

        public static string PowerPointRepairWindow_Label_Bitness => ResourceManager.GetString("PowerPointRepairWindow_Label_Bitness", resourceCulture);

        public static string PowerPointRepairWindow_Label_Version => ResourceManager.GetString("PowerPointRepairWindow_Label_Version", resourceCulture);

        public static string PowerPointRepairWindow_TopMessage => ResourceManager.GetString("PowerPointRepairWindow_TopMessage", resourceCulture);

        public static string RepairWindow_FailedToDeleteTempFileTemplate => ResourceManager.GetString("RepairWindow_FailedToDeleteTempFileTemplate", resourceCulture);

        public static string Word_RepairWindow_Label_FilePath => ResourceManager.GetString("Word RepairWindow_Label_FilePath", resourceCulture);

        public static string WordRepairWindow_Label_Bitness => ResourceManager.GetString("WordRepairWindow_Label_Bitness", resourceCulture);

        public static string WordRepairWindow_Label_Version => ResourceManager.GetString("WordRepairWindow_Label_Version", resourceCulture);

        public static string WordRepairWindow_TopMessage => ResourceManager.GetString("WordRepairWindow_TopMessage", resourceCulture);
    }
}
