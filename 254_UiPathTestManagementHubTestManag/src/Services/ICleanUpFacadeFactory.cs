/*
 * Returns the clean-up facade to use for an ObjectType.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ICleanUpFacadeFactory
{
    ICleanUpFacade GetCleanUpFacade(ObjectType objectType);
}
