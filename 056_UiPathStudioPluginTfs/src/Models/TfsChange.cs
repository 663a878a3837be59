/*
 * Plain data carrier for one changed item, exposed through the IChange contract.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Models
{
    public class TfsChange : IChange
    {
        public string Description { get; set; }

        public string LocalItemPath { get; set; }

        public string OriginalItemPath { get; set; }

        public Status Status { get; set; }
    }
}
