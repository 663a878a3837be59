/*
 * Host-supplied logging sink: one method per severity, plus an Error overload that takes an
 * exception.
 */
using System;

namespace UiPath.Licensing.Library.Core
{
	public interface ILicenseLibraryLogger
	{
		void Debug(string message);
		void Info(string message);
		void Warn(string message);
		void Error(string message);
		void Error(string message, Exception ex);
	}
}
