using System.CommandLine.Builder;
using System.Globalization;
using System;
using System.CommandLine.Parsing;
using System.CommandLine.Invocation;

namespace UiPath.TestManager.Provisioner.Cli.Extensions
{
	public static class CommandLineBuilderExtensions
	{
		public static void AddLanguageHandler(this CommandLineBuilder commandLineBuilder)
		{
			// Sets both formatting and resource-lookup culture before the command runs, so the
			// error texts come out in the chosen language.
			commandLineBuilder.UseMiddleware(async (context, next) =>
			{
				// global option --language
				if (context.ParseResult.HasOption("--language"))
				{
					try
					{
						// validate culture: an id that is no number or no known culture becomes
						// the language error, and the command does not run.
						int langId = context.ParseResult.ValueForOption<int>("--language");
						CultureInfo cultureInfo = CultureInfo.GetCultureInfo(langId);
						CultureInfo.CurrentCulture = cultureInfo;
						CultureInfo.CurrentUICulture = cultureInfo;
					}
					catch (Exception e)
					{
						context.ResultCode = new ErrorCodeException(ErrorCodes.ARG_ERR_LANG_ID_NOT_FOUND, e).WriteOutputAndReturn();
						return;
					}
				}

				await next(context);
			});
		}
	}
}
