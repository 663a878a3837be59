/*
 * Registers the multi-tenant identity services in dependency injection: a scoped user store, user
 * manager and sign-in manager, replacements for the user validator, password validator and token
 * creation service, and a named email confirmation token provider. The replacements go through
 * ReplaceRegistration, so they swap an existing registration for the same interface instead of
 * adding a second one.
 */
using System;
using System.Security.Cryptography;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity.Identity;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    public static class BuilderExtensions
    {
        public static IServiceCollection AddUiPathIdentityCore(this IServiceCollection services)
        {
            services.AddScoped<IMultiTenantUserStore, MultiTenantUserStore>();
            services.AddScoped<MultiTenantUserManager>();
            services.AddScoped<MultiTenantSignInManager>();

            // Replace removes the first existing registration of each validator interface, so the
            // default validator registered that way drops out instead of running alongside this
            // one.
            services.ReplaceRegistration<IUserValidator<ApplicationUser>, MultiTenantUserValidator>(ServiceLifetime.Scoped);
            services.ReplaceRegistration<IPasswordValidator<ApplicationUser>, MultiTenantPasswordValidator>(ServiceLifetime.Scoped);

            services.ReplaceRegistration<ITokenCreationService, UiPathTokenCreationService>(ServiceLifetime.Transient);
            return services;
        }

        public static IdentityBuilder AddEmailConfirmationTokenProvider(this IdentityBuilder builder)
        {
            var userType = typeof(MultiTenantEmailConfirmationTokenProvider);
            // Identity looks token providers up by name, so the email confirmation token option
            // must hold this same string for this provider to be used.
            return builder.AddTokenProvider(MultiTenantEmailConfirmationTokenProvider.EmailConfirmationTokenProvider, userType);
        }

        internal static IServiceCollection ReplaceRegistration<IService, Implementation>(this IServiceCollection services, ServiceLifetime lifetime)
        {
            // If no registration for the service type exists yet, Replace simply adds this
            // descriptor.
            var descriptor = new ServiceDescriptor(typeof(IService), typeof(Implementation), lifetime);
            return services.Replace(descriptor);
        }
    }
}
