// Stand-in for the UI-automation library's API enums (see the csproj): the values that part 400 reads when it
// indicates a window or element and asks for the mapper.
namespace UiPath.UIAutomationNext.API.Enums
{
    /// <summary>What kind of input an indicated target is.</summary>
    public enum SingleInputType
    {
        Element
    }

    /// <summary>Whether a paste shows the mapper window first, or maps straight away.</summary>
    public enum PasteOperationMapperBehavior
    {
        Default,
        Always,
        SkipMapping
    }
}

namespace UiPath.UIAutomationNext.Enums
{
    /// <summary>The outcome of finding the focused or indicated UI element.</summary>
    public enum SelectionResultCode
    {
        Success,
        TargetFound,
        Exception
    }
}

namespace UiPath.UIAutomationNext.API.Enums
{
    /// <summary>The kind of file a payload was read from.</summary>
    public enum FileType
    {
        Pdf,
        Image,
        Doc,
        Office
    }
}
