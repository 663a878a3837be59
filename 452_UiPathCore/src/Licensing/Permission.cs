namespace UiPath.Core.Licensing
{
    /// <summary>
    /// Describes the functionalities that can be controlled with permissions
    /// </summary>
    public enum Permission
    {
        /// <summary>
        /// The ability to reconnect with the Windows session
        /// </summary>
        [ExtraInfo("Auto-Login Windows session", Id = "AutoL")]
        AutoLoginWindows = 0,

        /// <summary>
        /// Permission to use to the public API to manipulate their workflows and Windows session
        /// </summary>
        [ExtraInfo("Worflow API", Id = "Workf")]
        WorkflowApi = 1,

        /// <summary>
        /// Permission to use premium activities
        /// </summary>
        [ExtraInfo("Premium Activities", Id = "PremA")]
        PremiumActivities = 2,

        /// <summary>
        /// Permission to use centralized logging
        /// </summary>
        [ExtraInfo("Centralized Logging", Id = "CentL")]
        CentralizedLogging = 3,

        /// <summary>
        /// Permission to run automations on secondary monitor when locked
        /// </summary>
        [ExtraInfo("Work When Locked", Id = "WorkL")]
        WorksWhenLocked = 4,

        /// <summary>
        /// Permission to use the development tools
        /// </summary>
        [ExtraInfo("Development Tools", Id = "DevTo")]
        DevTools = 5,

        /// <summary>
        /// Permission to launch workflows
        /// </summary>
        [ExtraInfo("Launch Workflows", Id = "Launc")]
        Launcher = 6,

        /// <summary>
        /// Permission to convert workflows to executables
        /// </summary>
        [ExtraInfo("Create Executable from Workflow", Id = "CrExe")]
        CreateExe = 7,

        /// <summary>
        /// Permission to add schedule to executables
        /// </summary>
        [ExtraInfo("Add schedule to executable", Id = "Sched")]
        Scheduler = 8,

        /// <summary>
        /// Permission to use Java automation
        /// </summary>
        [ExtraInfo("Runtime Java", Id = "Java")]
        Java = 9,

        /// <summary>
        /// Permission to use OCR activities
        /// </summary>
        [ExtraInfo("Runtime OCR", Id = "OCR")]
        OCR = 10,

        /// <summary>
        /// Permission to use triggers
        /// </summary>
        [ExtraInfo("Runtime triggers", Id = "Trigg")]
        Triggers = 11,

        /// <summary>
        /// Permission to use screen scraping. Every member sets its value explicitly, from 0 to 16
        /// with no gaps, so reordering the entries does not change any value. New members should
        /// continue the sequence rather than reuse a number.
        /// </summary>
        [ExtraInfo("Screen scraping", Id = "Scrap")]
        ScreenScraping = 12,

        /// <summary>
        /// Permission to use selectors during runtime
        /// </summary>
        [ExtraInfo("Selectors", Id = "Selec")]
        Selectors = 13,

        /// <summary>
        /// Permission to use interactive selection. Each Id is a short tag of at most five
        /// characters, distinct from every other Id in this enum. The first ExtraInfo argument is
        /// the readable name, which can differ from both the member name and the Id.
        /// </summary>
        [ExtraInfo("InteractiveSelection", Id = "IntSe")]
        InteractiveSelection = 14,

        /// <summary>
        /// Permission to use image activities
        /// </summary>
        [ExtraInfo("Image", Id = "Image")]
        Image = 15,

        /// <summary>
        /// Permission to use web extraction. This is currently the highest value, 16. Any new
        /// permission needs both a unique Id in the same short form and a readable name in
        /// ExtraInfo, like the entries above.
        /// </summary>
        [ExtraInfo("Web extraction", Id = "WebEx")]
        WebExtraction = 16,
    }
}
