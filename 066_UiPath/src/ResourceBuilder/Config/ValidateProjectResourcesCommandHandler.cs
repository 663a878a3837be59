/*
 * Three internal classes that have no members and no behavior.
 */
namespace UiPath.ResourceBuilder.Config;

internal class ValidateProjectResourcesCommandHandler
{
}

internal class ValidateProjectResourcesRequest
{
}

internal class ValidatedProjectResources
{
}
