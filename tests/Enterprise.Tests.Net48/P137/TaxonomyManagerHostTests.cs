using System.Linq;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.TaxonomyManager.Host.Local.Modules;
using Xunit;

namespace Enterprise.Tests.P137
{
    /// <summary>
    /// The editor's window and its taxonomy module hold WPF types, which don't load under Mono:
    /// they are followed through the code. The translation module that the page calls is tested.
    /// </summary>
    public class TaxonomyManagerHostTests
    {
        [Fact]
        public void Translation_module_gives_the_taxonomy_manager_texts()
        {
            var translations = new TranslationModule(new TranslationService()).GetTranslations().ToList();

            Assert.Equal("Unexpected Error", translations.Single(t => t.Key == "Error_StartingTaxonomyManager_Caption").Translation);
        }
    }
}
