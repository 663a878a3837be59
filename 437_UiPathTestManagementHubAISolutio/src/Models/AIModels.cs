/*
 * Lists the model names that can be passed to the gateway.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Models
{
    public static class AIModels
    {
        public static string GPT35TURBO { get { return "gpt-35-turbo"; } }
        public static string GPT4 { get { return "gpt-4"; } }

        /// <summary>
        /// Builds a new list on each call, in the order gpt-35-turbo then gpt-4, so a caller can
        /// change its copy without affecting other callers.
        /// </summary>
        public static IList<string> GetAllModels() { return new List<string>() { GPT35TURBO, GPT4 }; }
    }
}
