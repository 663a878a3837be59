using System;
using UiPath.Orchestrator.Core.Exceptions;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Whether the exception, or one in its inner chain, is the repositories' sign of a
        /// duplicate key (a uniqueness violation).
        /// </summary>
        public static bool IsDuplicateKeyException(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is UniquenessViolationException)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
