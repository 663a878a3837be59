/*
 * Wraps one value of any type in a mutable holder object.
 */
namespace UiPath.Core.Workflow
{
	public class ModelItemOutOfSyncPropertyValue
	{
		/// <summary>
		/// Typed as object, so callers must cast when reading it back.
		/// </summary>
		public object Value { get; set; }
	}
}
