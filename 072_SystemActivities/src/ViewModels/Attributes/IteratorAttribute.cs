/*
 * Marker attribute for properties that carries no data of its own.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
[ExcludeFromCodeCoverage]
public class IteratorAttribute : Attribute;
