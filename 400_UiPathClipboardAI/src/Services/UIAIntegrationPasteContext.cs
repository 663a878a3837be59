/*
 * Immutable description of a paste request: the target application node, the mapper behaviour, and
 * which row to paste. It can only be built through `Create`, because the constructor is private
 * and the properties are init-only.
 */
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal record UIAIntegrationPasteContext : IUIAIntegrationPasteContext
{
    private UIAIntegrationPasteContext() { }
    public IUiNodeX ApplicationNode { get; private init; }
    public int RowToPaste { get; private init; }
    public PasteOperationMapperBehavior MapperBehavior { get; private init; }
    /// <summary>
    /// A negative row means every row may be pasted; for example, -1 gives true and 0 gives false.
    /// </summary>
    public bool CanPasteAllRows => RowToPaste < 0;

    public static IUIAIntegrationPasteContext Create(IUiNodeX applicationNode, PasteOperationMapperBehavior mapperBehavior, int rowToPaste)
    {
        return new UIAIntegrationPasteContext()
        {
            ApplicationNode = applicationNode,
            RowToPaste = rowToPaste,
            MapperBehavior = mapperBehavior
        };
    }
}
