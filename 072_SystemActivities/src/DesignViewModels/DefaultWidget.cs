/*
 * Base widget descriptor: a type tag plus a string metadata map that starts empty rather than
 * null.
 */
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;

namespace System.Activities.DesignViewModels
{
    public class DefaultWidget : IWidget
    {
        public string Type { get; set; }
        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
    }
}
