/*
 * Registers the mapping setup and the command classes with a dependency injection container. Each
 * method returns the same collection, so the calls can be chained.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManager.Provisioner.Cli.Commands;

namespace UiPath.TestManager.Provisioner.Cli.Extensions
{
	public static class ServiceCollectionExtensions
	{
		public static IServiceCollection AddAutoMapper(this IServiceCollection services)
		{
			var config = new MapperConfiguration(mc =>
			{
				mc.AddProfile<DefaultMappingProfile>();
			});

			IMapper mapper = config.CreateMapper();
			// One mapper is built once from the profile and shared as a singleton by every
			// resolution.
			return services.AddSingleton(mapper);
		}

		public static IServiceCollection AddCommands(this IServiceCollection services)
		{
			// Commands are scoped, so each scope gets its own instance.
			return services
				.AddScoped<DatabaseCommand>()
				.AddScoped<FeatureCommand>()
				.AddScoped<InstallCommand>()
				.AddScoped<ObfuscatorCommand>()
				.AddScoped<UpdateCommand>()
				.AddScoped<RegisterCommand>()
				.AddScoped<EncryptorCommand>();
		}
	}
}
