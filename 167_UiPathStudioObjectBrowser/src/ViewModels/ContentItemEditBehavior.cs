/*
 * Saves or cancels a fixed set of content items one after another, awaiting each before the next
 * starts, so an exception from one item stops the items after it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    internal class ContentItemEditBehavior
    {
        private readonly IReadOnlyCollection<ObjectContentModel> _contentItems;

        public ContentItemEditBehavior(IReadOnlyCollection<ObjectContentModel> contentItems)
        {
            _contentItems = contentItems;
        }

        public async Task Save()
        {
            foreach (var item in _contentItems)
            {
                await item.Save();
            }
        }

        public async Task Cancel()
        {
            foreach (var item in _contentItems)
            {
                await item.Cancel();
            }
        }
    }
}
