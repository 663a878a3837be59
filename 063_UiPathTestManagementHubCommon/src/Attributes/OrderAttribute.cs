/*
 * Attaches one integer ordering position to a class or property.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
public class OrderAttribute : Attribute
{
    public OrderAttribute(int order)
    {
        this.Order = order;
    }
    public int Order { get; }
}
