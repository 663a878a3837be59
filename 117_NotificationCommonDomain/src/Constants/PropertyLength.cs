/*
 * Maximum string lengths used by the request contracts' StringLength attributes; for example,
 * TopicName and PublisherName allow 50 characters and Message allows 2000.
 */
using System.Diagnostics.CodeAnalysis;

namespace Notification.Common.Domain.Constants
{
    [ExcludeFromCodeCoverage]
    public class PropertyLength
    {
        public const int Name = 50;
        public const int Url = 250;
        public const int TopicNameLength = 150;
        public const int Description = 250;
        public const int MessageTemplateLength = 2000;
        public const int Locale = 5;
        public const int FileNameLength = 150;
        public const int TargetLength = 50;
        /// <summary>
        /// The protected constructor stops direct instantiation but still allows subclassing.
        /// </summary>
        protected PropertyLength()
        {
        }
    }
}
