/*
 * Registers the Studio module's services with the dependency-injection container and supplies its
 * AutoMapper profile. AddStudio extends IServiceCollection to bind the studio service and six
 * request validators. AddMappingProfiles is a separate call that takes a mapper configuration
 * expression and adds StudioProfile.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Studio.Mapping;
using UiPath.TestManagementHub.Studio.Services;
using UiPath.TestManagementHub.Studio.Services.Impl;
using UiPath.TestManagementHub.Studio.Validators;

namespace UiPath.TestManagementHub.Studio;

public static class StudioServiceProviderSetup
{
    public static void AddStudio(this IServiceCollection services)
    {
        // Transient, so every resolve builds a new StudioService.
        services.AddTransient<IStudioService, StudioService>();

        // The validators are scoped, so one request scope shares a single instance per DTO type.
        services.AddScoped<IValidator<Abstractions.DTOs.TestCaseExecutionRequest>, TestCaseExecutionRequestValidator>();
        services.AddScoped<IValidator<Abstractions.DTOs.TestCaseExecutionAttachmentRequest>, TestCaseExecutionAttachmentRequestValidator>();
        services.AddScoped<IValidator<Abstractions.DTOs.TestSetExecutionRequest>, TestSetExecutionRequestValidator>();
        services.AddScoped<IValidator<Abstractions.DTOs.TestSetExecutionAttachmentRequest>, TestSetExecutionAttachmentRequestValidator>();
        services.AddScoped<IValidator<Abstractions.DTOs.TestCaseExecutionAssertionRequest>, TestCaseExecutionAssertionRequestValidator>();
        services.AddScoped<IValidator<Abstractions.DTOs.TestCaseExecutionAssertionWithAttachmentRequest>, TestCaseExecutionAssertionWithAttachmentRequestValidator>();
    }

    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<StudioProfile>();
    }
}
