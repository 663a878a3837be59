namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// The content of the workflow files that the document factories create (WorkflowDocumentTemplates.resx):
    /// one per target framework, expression language and kind of workflow; {0} stands for the
    /// workflow's name.
    /// </summary>
    internal class WorkflowDocumentTemplates
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.WorkflowDocumentTemplates", typeof(WorkflowDocumentTemplates).Assembly);
                }

                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string Legacy_CSharp_Sequence => ResourceManager.GetString("Legacy_CSharp_Sequence", resourceCulture);

        internal static string Legacy_CSharp_Flowchart => ResourceManager.GetString("Legacy_CSharp_Flowchart", resourceCulture);

        internal static string Legacy_CSharp_StateMachine => ResourceManager.GetString("Legacy_CSharp_StateMachine", resourceCulture);

        internal static string Legacy_CSharp_GlobalHandler => ResourceManager.GetString("Legacy_CSharp_GlobalHandler", resourceCulture);

        internal static string Legacy_VisualBasic_Sequence => ResourceManager.GetString("Legacy_VisualBasic_Sequence", resourceCulture);

        internal static string Legacy_VisualBasic_Flowchart => ResourceManager.GetString("Legacy_VisualBasic_Flowchart", resourceCulture);

        internal static string Legacy_VisualBasic_StateMachine => ResourceManager.GetString("Legacy_VisualBasic_StateMachine", resourceCulture);

        internal static string Legacy_VisualBasic_GlobalHandler => ResourceManager.GetString("Legacy_VisualBasic_GlobalHandler", resourceCulture);

        internal static string Windows_CSharp_Sequence => ResourceManager.GetString("Windows_CSharp_Sequence", resourceCulture);

        internal static string Windows_CSharp_Flowchart => ResourceManager.GetString("Windows_CSharp_Flowchart", resourceCulture);

        internal static string Windows_CSharp_StateMachine => ResourceManager.GetString("Windows_CSharp_StateMachine", resourceCulture);

        internal static string Windows_CSharp_GlobalHandler => ResourceManager.GetString("Windows_CSharp_GlobalHandler", resourceCulture);

        internal static string Windows_VisualBasic_Sequence => ResourceManager.GetString("Windows_VisualBasic_Sequence", resourceCulture);

        internal static string Windows_VisualBasic_Flowchart => ResourceManager.GetString("Windows_VisualBasic_Flowchart", resourceCulture);

        internal static string Windows_VisualBasic_StateMachine => ResourceManager.GetString("Windows_VisualBasic_StateMachine", resourceCulture);

        internal static string Windows_VisualBasic_GlobalHandler => ResourceManager.GetString("Windows_VisualBasic_GlobalHandler", resourceCulture);

        internal static string Portable_CSharp_Sequence => ResourceManager.GetString("Portable_CSharp_Sequence", resourceCulture);

        internal static string Portable_CSharp_Flowchart => ResourceManager.GetString("Portable_CSharp_Flowchart", resourceCulture);

        internal static string Portable_CSharp_StateMachine => ResourceManager.GetString("Portable_CSharp_StateMachine", resourceCulture);

        internal static string Portable_CSharp_GlobalHandler => ResourceManager.GetString("Portable_CSharp_GlobalHandler", resourceCulture);

        internal static string Portable_VisualBasic_Sequence => ResourceManager.GetString("Portable_VisualBasic_Sequence", resourceCulture);

        internal static string Portable_VisualBasic_Flowchart => ResourceManager.GetString("Portable_VisualBasic_Flowchart", resourceCulture);

        internal static string Portable_VisualBasic_StateMachine => ResourceManager.GetString("Portable_VisualBasic_StateMachine", resourceCulture);

        internal static string Portable_VisualBasic_GlobalHandler => ResourceManager.GetString("Portable_VisualBasic_GlobalHandler", resourceCulture);

        internal static string WorkflowExtension => ResourceManager.GetString("WorkflowExtension", resourceCulture);
    }
}
