/*
 * Base for prompt options. A subclass picks a prompt entry and supplies placeholder-to-value maps
 * for the user and system prompts, along with the per-placeholder property lists it serializes.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Prompts
{
    public abstract class PromptOptions
    {
        public abstract PromptDto Prompt { get; }

        public virtual IDictionary<string, string> UserPromptProperties { get; }
        public virtual IDictionary<string, string> SystemPromptProperties { get; }

        /// <summary>
        /// Only subclasses read this. The base getter has no backing assignment, so it returns null
        /// unless it is overridden.
        /// </summary>
        protected virtual IDictionary<string, List<string>> PropertiesToSerialize { get; }
    }
}
