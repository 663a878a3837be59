/*
 * Offers one call that sets menu drop alignment to the right.
 */
namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IMenuDropAlignmentService
{
    void SetRightMenuDropAlignment();
}
