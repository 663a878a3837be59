/*
 * Registers this package's Studio wizards: each call returns a new one-element array holding a
 * fresh Taxonomy Manager wizard definition.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts;
using UiPath.IntelligentOCR.Activities.Design.StudioWizards.TaxonomyManager;

namespace UiPath.IntelligentOCR.Activities.Design.StudioWizards
{
    public class IntelligentOcrWizardCollection : WizardCollection
    {
        public override IEnumerable<WizardDefinition> GetWizardDefinitions()
        {
            return new WizardDefinition[]
            {
                new TaxonomyManagerWizardDefinition()
            };
        }
    }
}
