/*
 * Checks a list of entity attributes against the CLR AttributeUsage rules for one target. It
 * throws ArgumentException on the first attribute that is not valid on that target or that repeats
 * without AllowMultiple, and a null list passes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Activities.DesignViewModels;

internal static class AttributeUsageHelper
{
	public static void Validate(IReadOnlyList<EntityAttribute>? entityAttributes, AttributeTargets target)
	{
		if (entityAttributes == null)
		{
			return;
		}

		var attributeClrTypes = entityAttributes
			.Select(x => x.Type.ClrType)
			.Select(x => (Type: x, AttributeUsage: x.GetCustomAttribute<AttributeUsageAttribute>(inherit: true)!))
			.ToArray();

		var successfullyAdded = new HashSet<(Type, AttributeUsageAttribute)>();
		foreach (var (type, attributeUsageAttribute) in attributeClrTypes)
		{
			// ValidOn is a flags value, so Class|Method checked against Property gives 0 and
			// throws.
			if ((attributeUsageAttribute.ValidOn & target) == 0)
			{
				throw new ArgumentException($"Attribute cannot be used here: {type}");
			}

			// Only single-use attributes go into the set, so a second entry of the same type fails
			// Add.
			if (!attributeUsageAttribute.AllowMultiple && !successfullyAdded.Add((type, attributeUsageAttribute)))
			{
				throw new ArgumentException($"Attribute does not allow multiple instances: {type}");
			}
		}
	}
}
