/*
 * Describes one version of a template for the view: display metadata, favorite and pinned flags, a
 * settable parent template, a show-details command, and asynchronous access to a details
 * collection and to the IProjectTemplate for a version string. It can be cloned into another
 * ITemplateVersionViewModel.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Shell.Templates.ViewModels.Interfaces
{
    public interface ITemplateVersionViewModel : ICloneable<ITemplateVersionViewModel>
    {
        public string Name { get; }
        public string Author { get; }
        public string Version { get; }
        public DateTime? PublishDate { get; }
        public string Description { get; }
        public bool IsFavorite { get; set; }
        public bool IsPinned { get; set; }

        public ITemplateViewModel Parent { get; set; }

        bool CanUseTemplate { get; }

        IAsyncCommand<ITemplateVersionViewModel> ShowDetailsCommand { get; }

        string VersionDisplayName { get; }

        [SuppressMessage("Minor Bug", "S3168:\"async\" methods should not return \"void\"", Justification = "Generated")]
        Task<ITemplateViewModel> GetDetailsCollection();

        Task<IProjectTemplate> GetTemplate(string version);
    }
}
