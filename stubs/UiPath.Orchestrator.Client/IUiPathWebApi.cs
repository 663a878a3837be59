// Stand-in for the maker's orchestrator API client (not to be used here): the client's interface,
// as the document understanding client factory hands it out (part 307).
namespace UiPath.Orchestrator.Client
{
    public interface IUiPathWebApi
    {
    }

    public partial class UiPathWebApi : IUiPathWebApi
    {
    }
}
