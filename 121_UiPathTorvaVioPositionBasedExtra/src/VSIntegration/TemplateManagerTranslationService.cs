using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using UiPath.TorvaVio.Localization;
using Resources = UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties.TemplateManager;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration
{
    internal class TemplateManagerTranslationService : TranslationService
    {
        private readonly Dictionary<string, string> _replacements;

        public TemplateManagerTranslationService()
        {
            // Maps each validation-screen key to a template-manager resource key whose text takes
            // its place. Each target key must exist exactly once in the template-manager
            // resources, or Single throws.
            _replacements = new Dictionary<string, string>
            {
                {  /* key to replace in VS */ "FieldExtraction_ReportExceptionTitle", /* new TM key */ nameof(Resources.CancelTemplateEditExplanation) },
                {  /* key to replace in VS */ "FieldExtraction_ReportExceptionLink", /* new TM key */ nameof(Resources.CancelTemplateEditLink) },
                {  /* key to replace in VS */ "FieldExtraction_SaveExtractedData", /* new TM key */ nameof(Resources.SaveTemplateButton) },
                {  /* key to replace in VS */ "FieldExtraction_SaveingExtractedData", /* new TM key */ nameof(Resources.SavingTemplate) },
                {  /* key to replace in VS */ "FieldExtraction_ExtractSelectionAsValueForThisField", /* new TM key */ nameof(Resources.SelectTokens) },
                {  /* key to replace in VS */ "FieldExtraction_ExtractManualTokenAsReferenceForThisField", /* new TM key */ nameof(Resources.SelectRegion) },
                {  /* key to replace in VS */ "FieldExtraction_ExtractManuaTokenForThisField", /* new TM key */ nameof(Resources.SelectRegion) },
                {  /* key to replace in VS */ "WindowTitle", /* new TM key */ nameof(Resources.WindowTitle) },
                {  /* key to replace in VS */ "FieldExtraction_DocumentType", /* new TM key */ nameof(Resources.Page1MatchingInfo) },
                {  /* key to replace in VS */ "FieldExtraction_DocumentTypeIsMandatory", /* new TM key */ nameof(Resources.Page1MatchingInfoIsMandatory) },
            };
        }

        public override IEnumerable<TranslatedString> GetAllTranslations(ResourceManager resourceManager, string language)
        {
            // The list of keys stays as the screen expects it; only the texts of the replaced keys
            // change.
            var translations = base.GetAllTranslations(resourceManager, language).ToList();
            var tmTranslations = base.GetAllTranslations(Resources.ResourceManager, language).ToArray();

            // Replace some of the values in our dialog with TM specific messages (adjusts texts to reality)
            foreach (string key in _replacements.Keys)
            {
                ReplaceTranslation(translations, tmTranslations, key, _replacements[key]);
            }

            return translations;
        }

        public override TranslatedString GetTranslation(string resourceKey, ResourceManager resourceManager)
        {
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture.Name;

            if (_replacements.ContainsKey(resourceKey))
            {
                // The replacement text is looked up in the current UI culture, not in the
                // resourceManager that was passed in.
                var tmTranslations = base.GetAllTranslations(Resources.ResourceManager, currentUiCulture).ToArray();
                var keyToReplace = _replacements[resourceKey];
                // The returned string keeps the template-manager key rather than the requested
                // one, unlike ReplaceTranslation, which keeps the original key.
                return new TranslatedString(keyToReplace, tmTranslations.Single(t => string.Equals(t.Key, keyToReplace)).Translation);
            }

            return base.GetTranslation(resourceKey, resourceManager);
        }

        private void ReplaceTranslation(List<TranslatedString> destinationList, TranslatedString[] templateManagerSpecificTranslations, string keyToReplace, string newKey)
        {
            // Single throws if a key to replace is missing from the screen's translations or
            // appears there more than once.
            var stringToRemove = destinationList.Single(t => t.Key == keyToReplace);

            TranslatedString replacement;
            if (!string.IsNullOrEmpty(newKey))
            {
                replacement = new TranslatedString(keyToReplace, templateManagerSpecificTranslations.Single(t => t.Key == newKey).Translation);
            }
            else
            {
                replacement = new TranslatedString(keyToReplace, /* replace with space (clears the field) */ " ");
            }

            // Replacing in place keeps the position of each entry in the list.
            destinationList[destinationList.IndexOf(stringToRemove)] = replacement;
        }
    }
}
