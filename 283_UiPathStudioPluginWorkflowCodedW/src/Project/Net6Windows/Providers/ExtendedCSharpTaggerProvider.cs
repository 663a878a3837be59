using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using System;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Providers
{
    /// <summary>
    /// Represents a <see cref="T:ActiproSoftware.Text.Tagging.Implementation.TaggerProviderBase" /> that provides a specialized <see cref="T:ActiproSoftware.Text.Tagging.Implementation.TokenTagger" /> for C#.
    /// </summary>
    internal class ExtendedCSharpTaggerProvider : TaggerProviderBase<Classifiers.ExtendedCSharpTokenTagger>, ICodeDocumentTaggerProvider
    {
        private readonly ExtendedDotNetClassificationTypeProvider _classificationTypeProviderValue;
        private readonly ICodeAnalysisService _codeAnalysisService;
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedCSharpTaggerProvider" /> class.
        /// </summary>
        public ExtendedCSharpTaggerProvider(ExtendedDotNetClassificationTypeProvider classificationTypeProvider, ICodeAnalysisService codeAnalysesService): base()
        {
            // A classification type provider is required, but a null analysis service is accepted
            // and passed on to each tagger.
            this._classificationTypeProviderValue = classificationTypeProvider ?? throw new ArgumentNullException(nameof(classificationTypeProvider));
            _codeAnalysisService = codeAnalysesService;
        }

        /// <summary>
        /// Gets a tagger for a given interface, where it optionally creates a new one if necessary, based on a document.
        /// </summary>
        public ITagger<T>? GetTagger<T>(ICodeDocument document) where T: ITag
        {
            // Returns a tagger only when a TokenTagger satisfies ITagger<T>. Every other tag type
            // gets null, so other providers can serve it.
            if (typeof(ITagger<T>).IsAssignableFrom(typeof(TokenTagger)))
            {
                // because we are unable to override the syntax highlighting language, declare a tagger instance as a singleton
                var tagger = document.Properties.GetOrCreateSingleton(new PropertyDictionary.Creator<Classifiers.ExtendedCSharpTokenTagger>(new TaggerFactory(this, document, _codeAnalysisService).CreateTagger));
                // The singleton is stored in the document's properties. Repeated calls for one
                // document share one tagger, built on the first request.
                if (tagger != null)
                    return tagger as ITagger<T>;
            }

            return null;
        }
        /// <summary>
        /// Provides behavior for the <see cref="M:ActiproSoftware.Text.CSharp.Implementation.CSharpTaggerProvider.GetTagger``1(ActiproSoftware.Text.ICodeDocument)" /> extension method.
        /// </summary>
        private class TaggerFactory
        {
            private readonly ICodeDocument _document;
            private readonly ExtendedCSharpTaggerProvider _value;
            private readonly ICodeAnalysisService _codeAnalysisService;


            internal TaggerFactory(ExtendedCSharpTaggerProvider provider, ICodeDocument document, ICodeAnalysisService codeAnalysisService)
            {
                _document = document;
                _value = provider;
                _codeAnalysisService = codeAnalysisService;
            }

            /// <summary>
            /// Builds a new tagger each time it is called. Only the singleton lookup keeps it to
            /// one per document.
            /// </summary>
            public Classifiers.ExtendedCSharpTokenTagger CreateTagger()
            {
                var tagger = new Classifiers.ExtendedCSharpTokenTagger(_document, _value._classificationTypeProviderValue, _codeAnalysisService);
                return tagger;
            }
        }
    }
}
