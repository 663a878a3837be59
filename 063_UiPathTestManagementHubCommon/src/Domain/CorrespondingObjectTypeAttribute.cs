/*
 * Attribute that tags its target with one ObjectType value, fixed at construction.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Common.Domain;

public class CorrespondingObjectTypeAttribute : Attribute
{
    public CorrespondingObjectTypeAttribute(ObjectType objectType)
    {
        ObjectType = objectType;
    }

    public ObjectType ObjectType { get; }
}
