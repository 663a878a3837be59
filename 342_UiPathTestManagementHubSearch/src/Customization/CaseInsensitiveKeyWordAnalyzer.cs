/*
 * Lucene analyzer that keeps the whole field value as one token and lowercases it, so matching is
 * exact except for case: "Test Case" is indexed as "test case".
 */
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Util;

namespace UiPath.TestManagementHub.Search.Customization;

public class CaseInsensitiveKeyWordAnalyzer : Analyzer
{
    protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
    {
        var tokenizer = new KeywordTokenizer(reader);
        TokenStream result = new LowerCaseFilter(LuceneVersion.LUCENE_48, tokenizer);
        return new TokenStreamComponents(tokenizer, result);
    }
}
