/*
 * Captures the working directory, with trailing separator, as a path prefix.
 */
using System;
using System.IO;

namespace UiPath.Constants
{
	public static class Project
	{
		/// <summary>
		/// Set once at type initialization; later directory changes aren't seen.
		/// </summary>
		public static readonly string Location = Environment.CurrentDirectory + Path.DirectorySeparatorChar;
	}
}
