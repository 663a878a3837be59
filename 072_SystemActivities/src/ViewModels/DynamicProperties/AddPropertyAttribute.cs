/*
 * Subtype of DesignProperty that adds no members of its own.
 */
using System.Activities.DesignViewModels;

namespace System.Activities.ViewModels.DynamicProperties;

public class AddPropertyAttribute : DesignProperty;
