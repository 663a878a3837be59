/*
 * Runs one command-line invocation and turns it into a process exit code. It colors stderr, builds
 * the container through the caller's factory, passes the container and option assemblies to
 * CommandRunner, then blocks on the result.
 */
using System;
using CommandLine;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Impl;

namespace UiPath.CommandLine.Core
{
	public class AppRunner
	{
		public static int Run(string[] args, Func<IConsole, AppContainerBuilder> containerBuilderFactory)
		{
			// initialize everything
			ConsoleErrorWriterDecorator.SetToConsole();
			// Created after SetToConsole, so the error writer passed here is already the colored
			// decorator.
			var console = new Utils.Impl.Console(System.Console.Out, System.Console.Error);

			var containerBuilder = containerBuilderFactory(console);
			var container = containerBuilder.Build();

			// A null HelpWriter keeps the parser silent, leaving all help output to
			// CommandRunner.DisplayHelp.
			var parser = new Parser(settings => { settings.HelpWriter = null; });

            var runner = new CommandRunner(
				parser,
				container,
				containerBuilder.SearchAssemblies.ToArray());

			try
			{
				// Result blocks and wraps any failure in an AggregateException. The catch unpacks
				// it so each inner exception is written separately, and any failure returns exit
				// code 1.
				int returnCode = runner.Run(args).Result;
				return returnCode;
			}
			catch (Exception ex)
			{
				if (ex is AggregateException aggregateEx)
				{
					foreach (var innerException in aggregateEx.InnerExceptions)
						ExceptionFormatter.WriteExceptionToStream(innerException, System.Console.Error);
				}
				else
					ExceptionFormatter.WriteExceptionToStream(ex, System.Console.Error);

				System.Console.Error.WriteLine(
					"\nAn error was encountered. Please check if everything was configured correctly by visiting https://docs.example/cli/user-guide/command-line-interface");
				return 1;
			}
		}
	}
}
