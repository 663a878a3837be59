// Registered by the workflow domain's host (AppDomainServiceHost). The info bar's interface is the
// group's (part 194's Services/Interfaces), which the object browser's designer service calls.
using System;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The designers' property grids.</summary>
    public interface IDesignerPropertyGridRepository
    {
    }

    /// <summary>One service for both (the host registers it under both interfaces).</summary>
    public class DesignerPropertyGridService : IDesignerPropertyGridInfoBarService, IDesignerPropertyGridRepository
    {
        private readonly IDesignerRepository _designerRepository;

        public DesignerPropertyGridService(IDesignerRepository designerRepository)
        {
            _designerRepository = designerRepository;
        }

        public event EventHandler<PropertyGridInfoBarEventArgs> SelectionChanged;

        /// <summary>Offers the designer's current selection to the handlers again; nothing for an unknown designer or no selection.</summary>
        public void RequerySelections(string designerId)
        {
            var selected = _designerRepository.TryGetDesigner(designerId)?.GetSelectedModelItem();
            if (selected != null)
                SelectionChanged?.Invoke(this, new PropertyGridInfoBarEventArgs(selected));
        }
    }
}
