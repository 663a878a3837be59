/*
 * Maximum character lengths for text properties, held as integer constants. The protected
 * constructor blocks direct instantiation but still allows subclasses.
 */
using System.Diagnostics.CodeAnalysis;

namespace Notification.Common.Domain.Constants;

[ExcludeFromCodeCoverage]
public class PropertyLength
{
    public const int Name = 50;
    public const int ProfileNameLength = 100;
    public const int ProfileTypeLength = 20;
    public const int Url = 250;
    public const int TopicNameLength = 150;
    public const int Description = 250;
    public const int MessageTemplateLength = 2000;
    /// <summary>
    /// Five characters fit a language-region code such as en-US.
    /// </summary>
    public const int Locale = 5;
    public const int FileNameLength = 150;
    public const int TargetLength = 50;

    protected PropertyLength()
    {
    }
}
