/*
 * Maximum lengths for notification string properties, kept as integer constants.
 */
namespace Notification.Common.Domain.Constants
{
    public class PropertyLength
    {
        public const int Name = 50;
        public const int Url = 250;
        public const int TopicNameLength = 150;
        public const int Description = 250;
        public const int MessageTemplateLength = 2000;
        public const int Locale = 5;

        /// <summary>
        /// The protected constructor blocks direct instantiation but still lets subclasses be
        /// created.
        /// </summary>
        protected PropertyLength() 
        { }
    }
}
