/*
 * Provides registration entry points for the Windows scheme. The two shorter overloads fall
 * through to the full one, supplying the default scheme name, display name and callback path. The
 * full overload adds the post-configure step and then registers the handler under the given
 * scheme.
 */
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Security.Windows.Authentication
{
	public static class WindowsExtensions
	{
		public static AuthenticationBuilder AddUiPathWindows(
			this IServiceCollection services)
		{
			// AddAuthentication here sets no default scheme.
			return services.AddAuthentication().AddUiPathWindows();
		}

		public static AuthenticationBuilder AddUiPathWindows(
			this AuthenticationBuilder builder)
		{
			return builder.AddUiPathWindows(
				WindowsDefaults.AuthenticationScheme, WindowsDefaults.DisplayName, options =>
				{
					options.CallbackPath = "/windows_login_callback";
				});
		}

		public static AuthenticationBuilder AddUiPathWindows(
			this AuthenticationBuilder builder,
			string authenticationScheme,
			string displayName,
			Action<WindowsAuthenticationOptions> configureOptions)
		{
			// TryAddEnumerable adds this post-configurer only once, even when several schemes are
			// registered, and it still runs for every named options instance.
			builder.Services.TryAddEnumerable(ServiceDescriptor
				.Singleton<IPostConfigureOptions<WindowsAuthenticationOptions>, WindowsPostConfigureOptions>());

			return builder.AddScheme<WindowsAuthenticationOptions, WindowsAuthenticationHandler>(
				authenticationScheme,
				displayName,
				configureOptions: configureOptions);
		}
	}
}
