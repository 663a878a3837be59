/*
 * Applies the UI language for this assembly through one LanguageResolver, which is created lazily
 * on first use and then shared by both Initialize overloads.
 */
using System;
using System.Globalization;

using UiPath.Semantic.Activities.Extensions;
using UiPath.Shared.Globalization;

#nullable enable
namespace UiPath.ClipboardAI.Services
{
    internal static class AppCultureService
	{
		public static void Initialize(CultureInfo? uiCulture)
		{
			// The requested culture is tried first. If it is null or ApplyLanguage reports
			// failure, the parameterless ApplyLanguage is used instead.
			if (uiCulture != null && s_languageResolver.Value.ApplyLanguage(uiCulture))
			{
				return;
			}

			Initialize();
		}

		public static void Initialize()
		{
			s_languageResolver.Value.ApplyLanguage();
		}

		private static readonly Lazy<LanguageResolver> s_languageResolver = new Lazy<LanguageResolver>(
			() => new LanguageResolver(typeof(AppCultureService).Assembly));
	}
}
