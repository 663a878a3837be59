using System;

namespace UiPath.Studio.Shell.Templates.ViewModels.Interfaces
{
    /// <summary>A template as the templates page lists it: its package id, texts, latest version and pin.</summary>
    public interface ITemplateViewModel
    {
        string Id { get; }

        string Name { get; }

        string Description { get; }

        string Author { get; }

        string Version { get; }

        DateTime? PublishDate { get; }

        Uri IconUri { get; }

        bool IsPinned { get; set; }
    }
}
