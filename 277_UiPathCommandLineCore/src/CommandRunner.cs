/*
 * Parses command-line arguments and runs the matching command, printing its own help or version
 * text when the result is not parsed. Run passes the arguments to OptionsParser along with
 * DisplayHelp as a callback. OptionsParser holds the parser, the container and the option
 * assemblies. DisplayHelp turns parse errors into printed text and an exit code, and an optional
 * callback lets callers pick that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Services;
using UiPath.CommandLine.Core.Services.Impl;
using UiPath.CommandLine.Core.Utils;
using CommandLine;
using CommandLine.Text;

namespace UiPath.CommandLine.Core
{
	public class CommandRunner
	{
		/// <summary>
		/// Optional. When it is null, DisplayHelp returns 1 for argument errors.
		/// </summary>
		private readonly Func<IEnumerable<Error>, int> _getReturnCodeForArgErrors;
		private readonly OptionsParser _optionsParser;

		public CommandRunner(
            Parser parser,
            IContainer container,
            Assembly[] optionsAssemblies,
            Func<IEnumerable<Error>, int> getReturnCodeForArgErrors = null
        )
		{
			_getReturnCodeForArgErrors = getReturnCodeForArgErrors;

			_optionsParser = new OptionsParser(
				parser,
				container,
				optionsAssemblies);
		}

		public Task<int> Run(string[] args)
		{
			// Builds a delegate and invokes it at once. The result is the same as calling
			// RunOptions(args, DisplayHelp) directly.
			var ret = new Func<string[], Func<ParserResult<object>, string, int>, Task<int>>(
					(a, displayHelp) => _optionsParser.RunOptions(a, displayHelp)
				)(args, DisplayHelp);

			return ret;
		}

		/// <summary>
		/// Expects a NotParsed result. A non-null groupName marks help for a command group.
		/// </summary>
		private int DisplayHelp(ParserResult<object> result, string groupName)
		{
			var notParsed = result as NotParsed<object>;

			// typing "uipcli" prints a list of all the verbs
			if (notParsed.Errors.Any(e => e is HelpVerbRequestedError))
			{
				// A help-verb request prints this fixed list and returns 0 before any generated
				// help is built.
				Console.WriteLine(@"Help:
   Execute an incomplete command in order to display help about the next available verbs.
   
   Command examples:
      uipcli
      uipcli asset
      uipcli asset delete
      uipcli asset deploy
      uipcli job
      uipcli job run
      uipcli package
      uipcli package analyze
      uipcli package deploy
      uipcli package pack
      uipcli run
      uipcli test
      uipcli test run");
				return 0;
			}

			// The final e => e leaves each usage example unchanged.
			var helpText = HelpText.AutoBuild(
				result,
				h =>
				{
					// this callback is invoked before the HelpText is
					// displayed so that you have a chance to change
					// options and properties

					// hide auto help only for the command group options
					if (groupName != null || result.TypeInfo.Current == typeof(Arguments.Run.RunGroupOptions))
					{
						h.AutoHelp = false;
						h.AutoVersion = false;
					}
					h.AdditionalNewLineAfterOption = false;
					h.MaximumDisplayWidth = 800;
					h.Heading = "UiPath Command Line Interface v" + AssemblyDetails.GetProductVersion();
					h.Copyright = $"Copyright (c) 2019-{DateTime.Now.Year} UiPath Inc.";

					return HelpText.DefaultParsingErrorsHandler(result, h);
				},
				e => e);

			if (notParsed.Errors.Any(e => e is VersionRequestedError))
			{
				// Prints only the first line of the built text, trimmed. For example,
				// "Heading\r\nrest" gives "Heading", because Trim also removes the leftover \r.
				Console.WriteLine(helpText.ToString().Split('\n')[0].Trim()); // uipcli version {VERSION}
				return 0;
			}

			Console.WriteLine(helpText);

			// NullInstance means no verb was chosen, so there are no verb samples to show.
			if (result.TypeInfo.Current != typeof(NullInstance))
			{
				VerbSamplesText.Display(result.TypeInfo.Current, groupName);
			}

			// Any other error returns the callback's code, or 1 when no callback was given.
			return _getReturnCodeForArgErrors?.Invoke(notParsed.Errors) ?? 1;
		}
	}
}
