/*
 * Looks up a fixed default position and size for a slide placeholder, returned as a new
 * Transform2D holding an Offset and Extents in EMUs. Title, centered title and subtitle get
 * constant boxes. Body and table placeholders share one content area whose width is divided by the
 * placeholder size. The index then picks which column the box sits in. Any other placeholder type
 * yields null.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;

namespace UiPath.Presentations
{
    internal static class PlaceholderDefaults
    {
        /// <summary>
        /// Each call builds a new Transform2D, so the caller can attach the result to a shape
        /// without it being shared. The size value and index only matter for Body and Table.
        /// </summary>
        public static Transform2D GetDefaultPlaceholderSizeAndPosition(
            PlaceholderValues placeholderValue,
            PlaceholderSizeValues placeholderSizeValue,
            uint placeholderIndex)
        {
	    // Each case matches by an equality test in a when-guard rather than by a constant label.
	    switch(placeholderValue)
	    {
                // Title
                case var _ when placeholderValue == PlaceholderValues.Title:
                    {
                        Transform2D transform2d = new Transform2D();
                        Offset position = new Offset
                        {
                            X = 839788,
                            Y = 457200
                        };

                        Extents extents = new Extents
                        {
                            Cx = 3932237,
                            Cy = 1600200
                        };

                        // Offset is appended before Extents because the DrawingML xfrm schema
                        // expects off before ext.
                        transform2d.Append(new OpenXmlElement[] { position });
                        transform2d.Append(new OpenXmlElement[] { extents });
                        return transform2d;
                    }
                // Content placeholder part 1
                case var _ when placeholderValue == PlaceholderValues.Body:
                // Body and Table fall through to the same block, so both types get identical
                // geometry.
                case var _ when placeholderValue == PlaceholderValues.Table:
                    {
                        // Initial values which fit only 1 content placeholder
                        var xPoz = (long) 838199;
                        // With any size other than Half or Quarter, these full-width values are
                        // used unchanged.
                        var width = (long) 10515600;

                        // Divide the page width based on the placeholder size
                        if (placeholderSizeValue == PlaceholderSizeValues.Half)
                        {
                            width /= 2;

                            // Set the proper X position on slide width based on the content placeholder index
                            if (placeholderIndex >= 1 && placeholderIndex <= 2)
                            {
                                // Example: Half with index 2 gives width 10515600 / 2 = 5257800
                                // and X = 838199 + 1 * 5257800 = 6095999. Index 1 keeps X at
                                // 838199. Index 0 or above 2 skips this step, so the box stays at
                                // the left edge.
                                xPoz += (placeholderIndex - 1) * width;
                            }
                        }
                        else if (placeholderSizeValue == PlaceholderSizeValues.Quarter)
                        {
                            width /= 4;

                            // Set the proper X position on slide width based on the content placeholder index
                            if (placeholderIndex >= 1 && placeholderIndex <= 4)
                            {
                                // Example: Quarter with index 3 gives width 2628900 and X = 838199
                                // + 2 * 2628900 = 6095999. Indices outside 1 to 4 keep the
                                // left-edge X.
                                xPoz += (placeholderIndex - 1) * width;
                            }
                        }

                        // Continue assigning the values after computing the size based on page width
                        Transform2D transform2d = new Transform2D();
                        // Y and height stay the same whatever the size value, so split boxes sit
                        // side by side in one row.
                        Offset position = new Offset
                        {
                            X = xPoz,
                            Y = 1825625
                        };

                        Extents extents = new Extents
                        {
                            Cx = width,
                            Cy = 4873625
                        };

                        transform2d.Append(new OpenXmlElement[] { position });
                        transform2d.Append(new OpenXmlElement[] { extents });
                        return transform2d;
                    }
                // Centered title
                case var _ when placeholderValue == PlaceholderValues.CenteredTitle:
                    {
                        Transform2D transform2d = new Transform2D();
                        Offset position = new Offset
                        {
                            X = 1524000,
                            Y = 1122363
                        };

                        Extents extents = new Extents
                        {
                            Cx = 9144000,
                            Cy = 2387600
                        };

                        transform2d.Append(new OpenXmlElement[] { position });
                        transform2d.Append(new OpenXmlElement[] { extents });
                        return transform2d;
                    }
                // Subtitle
                case var _ when placeholderValue == PlaceholderValues.SubTitle:
                    {
                        Transform2D transform2d = new Transform2D();
                        Offset position = new Offset
                        {
                            X = 1524000,
                            Y = 3602038
                        };

                        Extents extents = new Extents
                        {
                            Cx = 9144000,
                            Cy = 1655762
                        };

                        transform2d.Append(new OpenXmlElement[] { position });
                        transform2d.Append(new OpenXmlElement[] { extents });
                        return transform2d;
                    }
                // Types such as DateAndTime, Footer or SlideNumber have no default here, so
                // callers must handle a null result.
                default:
                    return null;
            }
        }
    }
}
