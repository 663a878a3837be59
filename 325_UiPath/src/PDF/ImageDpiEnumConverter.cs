/*
 * Converts the ImageDpi enum for type descriptors. Incoming values are parsed from their string
 * form, which may be a member name or a number. Outgoing values are always written as the enum's
 * underlying integer, whatever destination type is asked for.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace UiPath.PDF
{
    internal class ImageDpiEnumConverter : EnumConverter 
    {
        public ImageDpiEnumConverter() : base(typeof(ImageDpi))
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return (ImageDpi)Enum.Parse(typeof(ImageDpi), value.ToString());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var enumVal = (ImageDpi) value;
            return $"{(int) enumVal}";
        }
    }
}
