/*
 * Describes the Taxonomy Manager entry shown in Studio. Caption and tooltip come from resource
 * strings and the icon path is fixed. Their setters are empty, so assignments are ignored.
 */
using System.Collections.Generic;
using System.Windows.Input;
using UiPath.Activities.Contracts;
using UiPath.IntelligentOCR.Activities.Design.Properties;

namespace UiPath.IntelligentOCR.Activities.Design.StudioWizards.TaxonomyManager
{
    public class TaxonomyManagerWizardDefinition : WizardDefinition
    {
        public override string DisplayName
        {
            get => UiPath_IntelligentOCR_Activities_Design.TaxonomyManagerCaption;
            protected set { }
        }

        public override string IconUri {
            get => "StudioWizards/ExportedIcons/TaxonomyManagerIcon";
            protected set { }
        }

        public override string Tooltip
        {
            get => UiPath_IntelligentOCR_Activities_Design.TaxonomyManagerButtonTooltip;
            protected set { }
        }

        /// <summary>
        /// Plain auto-properties: Shortcut and ChildrenDefinitions stay null unless a derived class
        /// sets them.
        /// </summary>
        public override KeyGesture Shortcut { get; protected set; }

        public override IEnumerable<WizardDefinition> ChildrenDefinitions { get; protected set; }

        public override WizardBase Wizard
        {
            // Each read builds a new wizard, which captures the main window handle at that moment.
            get => new TaxonomyManagerWizard();
            protected set { }
        }
    }
}
