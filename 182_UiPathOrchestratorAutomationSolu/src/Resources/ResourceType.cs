/*
 * Value types a resource property may declare. EnumType, ArrayType and DateTimeType are marked
 * obsolete, so code that uses them gets compiler warnings.
 */
using System;

namespace UiPath.Orchestrator.AutomationSolutions.Resources
{
	public enum ResourceType
	{
		StringType,
		IntType,
		LongType,
		FloatType,
		DoubleType,
		BooleanType,
		ObjectType,
		[Obsolete("Inferred, should not appear explicitly")]
		EnumType,
		[Obsolete("Not implemented, cannot be used.")]
		ArrayType,
		[Obsolete("Not implemented, cannot be used.")]
		DateTimeType,
	}
}
