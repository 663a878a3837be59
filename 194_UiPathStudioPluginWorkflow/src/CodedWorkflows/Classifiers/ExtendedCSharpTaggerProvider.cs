/*
 * Supplies the extended C# token tagger to Actipro code documents, creating at most one per
 * document. GetTagger hands out the tagger only for tag types it can serve and returns null for
 * any other. The tagger is kept as a singleton in the document's property dictionary. A small
 * factory holds the document and the provider's classification type provider until creation is
 * needed.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using System;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;

internal class ExtendedCSharpTaggerProvider : TaggerProviderBase<ExtendedCSharpTokenTagger>, ICodeDocumentTaggerProvider
{
    private readonly ExtendedDotNetClassificationTypeProvider _classificationTypeProviderValue;

    public ExtendedCSharpTaggerProvider(ExtendedDotNetClassificationTypeProvider classificationTypeProvider)
    {
        _classificationTypeProviderValue = classificationTypeProvider ??
                                           throw new ArgumentNullException(nameof(classificationTypeProvider));
    }

    public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag
    {
        // The check passes only when the requested tagger interface is one the token tagger
        // implements.
        if (typeof(ITagger<T>).IsAssignableFrom(typeof(ExtendedCSharpTokenTagger)))
        {
            var factory = new TaggerFactory(this, document);
            var creator = new PropertyDictionary.Creator<ExtendedCSharpTokenTagger>(factory.CreateTagger);
            // GetOrCreateSingleton runs the factory only the first time for this document; later
            // requests get the stored tagger back.
            return document.Properties.GetOrCreateSingleton(creator) as ITagger<T>;
        }

        return null;
    }

    private class TaggerFactory
    {
        private readonly ICodeDocument _document;
        private readonly ExtendedCSharpTaggerProvider _value;

        internal TaggerFactory(ExtendedCSharpTaggerProvider provider, ICodeDocument document)
        {
            _document = document;
            _value = provider;
        }

        public ExtendedCSharpTokenTagger CreateTagger()
        {
            return new ExtendedCSharpTokenTagger(_document, _value._classificationTypeProviderValue);
        }
    }
}
