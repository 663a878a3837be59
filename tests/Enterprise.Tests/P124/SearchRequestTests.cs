using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using Xunit;

namespace Enterprise.Tests.P124;

public class SearchRequestTests
{
    [Fact]
    public void SearchToken_IsTrimmedAndNullStaysNull()
    {
        Assert.Equal("abc", new SearchRequest { SearchToken = "  abc \t" }.SearchToken);
        Assert.Null(new SearchRequest { SearchToken = null }.SearchToken);
    }
}
