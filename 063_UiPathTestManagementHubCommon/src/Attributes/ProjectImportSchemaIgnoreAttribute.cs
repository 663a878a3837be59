/*
 * Data-free marker allowed once on a class or property.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
public class ProjectImportSchemaIgnoreAttribute : Attribute
{
}
