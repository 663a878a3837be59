// Stand-in for the studio's wizard contract: a package hands the studio a wizard collection, the studio lists its
// definitions (name, icon, tooltip, shortcut, children) and runs a definition's wizard, which returns the activity
// to insert (or null). The studio itself, which shows and runs them, is not rebuilt.
using System.Activities;
using System.Collections.Generic;
using System.Windows.Input;

namespace UiPath.Activities.Contracts
{
    /// <summary>The wizards a package offers the studio.</summary>
    public abstract class WizardCollection
    {
        public abstract IEnumerable<WizardDefinition> GetWizardDefinitions();
    }

    /// <summary>How the studio shows a wizard, and the wizard it runs.</summary>
    public abstract class WizardDefinition
    {
        public abstract string DisplayName { get; protected set; }

        public abstract string IconUri { get; protected set; }

        public abstract string Tooltip { get; protected set; }

        public abstract KeyGesture Shortcut { get; protected set; }

        public abstract IEnumerable<WizardDefinition> ChildrenDefinitions { get; protected set; }

        public abstract WizardBase Wizard { get; protected set; }
    }

    /// <summary>A wizard: it runs when chosen and gives the activity the studio inserts, or null.</summary>
    public abstract class WizardBase
    {
        public abstract Activity RunWizard();
    }
}
