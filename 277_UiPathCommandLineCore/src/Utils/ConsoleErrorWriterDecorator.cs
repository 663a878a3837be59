/*
 * Wraps a writer so that string Write and WriteLine calls switch the console foreground color for
 * the duration of the write and then restore the previous color.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace UiPath.CommandLine.Core.Utils
{
	/// <summary>
	/// This class is used for coloring the standard error stream used by the Console application.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ConsoleErrorWriterDecorator : TextWriter
	{
		private readonly TextWriter _originalConsoleStream;
		private readonly ConsoleColor _consoleColor;

		public ConsoleErrorWriterDecorator(TextWriter consoleTextWriter, ConsoleColor color = ConsoleColor.Red)
		{
			_originalConsoleStream = consoleTextWriter;
			_consoleColor = color;
		}

		public override void WriteLine(string value)
		{
			// The color is changed on the shared Console, not on the wrapped writer, so it also
			// affects anything else written to the console in the meantime.
			ConsoleColor oldColor = Console.ForegroundColor;
			Console.ForegroundColor = _consoleColor;
			_originalConsoleStream.WriteLine(value);
			Console.ForegroundColor = oldColor;
		}

		public override void Write(string value)
		{
			ConsoleColor oldColor = Console.ForegroundColor;
			Console.ForegroundColor = _consoleColor;
			_originalConsoleStream.Write(value);
			Console.ForegroundColor = oldColor;
		}

		/// <summary>
		/// Reports Encoding.Default, not the wrapped writer's encoding.
		/// </summary>
		public override Encoding Encoding => Encoding.Default;

		public static void SetToConsole()
		{
			// Wraps the current Console.Error, so a second call nests one decorator inside
			// another.
			Console.SetError(new ConsoleErrorWriterDecorator(Console.Error));
		}
	}
}
