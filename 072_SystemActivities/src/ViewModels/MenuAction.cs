/*
 * Menu entry with an async handler that receives the entry itself, flags for visibility and
 * enablement that default to true, and string metadata.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Activities.ViewModels
{
    public sealed class MenuAction
    {
        public MenuAction()
        {
            // Each instance gets a fresh GUID string as its Id, unless an object initializer
            // replaces it.
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; init; }

        public string DisplayName { get; set; }

        public Func<MenuAction, Task> Handler { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsEnabled { get; set; } = true;

        public bool IsMain { get; set; }

        public string Url { get; set; }

        public Dictionary<string, string> Metadata { get; set; } = new();
    }
}
