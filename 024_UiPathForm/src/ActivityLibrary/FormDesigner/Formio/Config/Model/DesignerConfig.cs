/*
 * Models the form.io builder configuration that FormIoDesignerConfigBuilder serializes. Built-in
 * sections carry default titles and weights (Basic 10, Advanced 20, Layout 30, Data 40), while the
 * Custom sections hold only the components the activity allows.
 */
using System.Collections.Generic;

namespace UiPath.Form.ActivityLibrary.FormDesigner.Formio.Config.Model
{
    public class DesignerConfig
    {
        /// <summary>
        /// Premium has no initializer, so it stays null unless set.
        /// </summary>
        public DefaultSectionConfig Premium { get; set; }
        //Basic Component
        public DefaultSectionConfig Basic { get; set; } = new DefaultSectionConfig() { Title = "Basic Components", Default = true, Weight = 10 };
        public SectionConfig CustomBasic { get; set; }
        //Advanced Component
        public DefaultSectionConfig Advanced { get; set; } = new DefaultSectionConfig() { Title = "Advanced", Default = false, Weight = 20 };
        public SectionConfig CustomAdvanced { get; set; }
        public DefaultSectionConfig Data { get; set; } = new DefaultSectionConfig() { Title = "Data", Default = false, Weight = 40 };
        public SectionConfig CustomLayout { get; set; }
        public DefaultSectionConfig Layout { get; set; } = new DefaultSectionConfig() { Title = "Layout", Default = false, Weight = 30 };
        public SectionConfig CustomData { get; set; }

    }
    /// <summary>
    /// A section built from filtered controls; Components maps each allowed form.io component key
    /// to true.
    /// </summary>
    public class SectionConfig
    {
        public string Title { get; set; }
        public bool Default { get; set; }
        public Dictionary<string, bool> Components { get; set; }
    }
}
