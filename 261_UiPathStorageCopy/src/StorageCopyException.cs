/*
 * Exception raised for copy failures; it carries only a message.
 */
using System;

namespace UiPath.Storage.Copy
{
	public class StorageCopyException : Exception
	{
		public StorageCopyException(string message) : base(message) { }
	}
}
