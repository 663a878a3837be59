/*
 * Selects key-down or key-up handling; Down is 0 and Up is 1.
 */
namespace UiPath.Shared.Activities.Design
{
	internal enum KeyHandlingMode
	{
		Down,
		Up
	}
}
