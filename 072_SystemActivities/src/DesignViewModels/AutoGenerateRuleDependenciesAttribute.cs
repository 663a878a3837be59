/*
 * Marker attribute for classes that carries no data of its own.
 */
namespace System.Activities.DesignViewModels;

[AttributeUsage(AttributeTargets.Class)]
public class AutoGenerateRuleDependenciesAttribute : Attribute;
