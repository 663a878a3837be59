/*
 * Contract that turns a tokenized page into token templates, given boxes marking areas to exclude;
 * the result is immutable.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal interface IEvidenceGenerator
    {
        ImmutableArray<TokenTemplate> GenerateEvidence(TokenizedPage page, ImmutableArray<Box> exclusionAreas);
    }
}
