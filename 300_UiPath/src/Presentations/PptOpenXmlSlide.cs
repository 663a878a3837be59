/*
 * Wraps one slide of an open presentation package and edits its DrawingML tree in place. It covers
 * writing and reading shape text, regex-based text replacement across run boundaries, swapping a
 * named shape for a picture, video, audio clip or table, font sizing and z-order. Lookups use two
 * families of helpers: one matches only p:sp shapes, the other also matches pictures and graphic
 * frames, and each takes the first element in document order whose name matches exactly. Media and
 * table replacements share one placement chain (explicit points, else the old shape's transform,
 * else a placeholder default, else fixed constants); the new element is appended to the shape tree
 * and the old shape removed afterwards. Some operations save the slide or presentation part
 * themselves, and the rest leave saving to the caller.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using System.Data;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UiPath.Presentations.Properties;
using Paragraph = DocumentFormat.OpenXml.Drawing.Paragraph;
using Run = DocumentFormat.OpenXml.Drawing.Run;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using Text = DocumentFormat.OpenXml.Drawing.Text;
using TextBody = DocumentFormat.OpenXml.Presentation.TextBody;
using Picture = DocumentFormat.OpenXml.Presentation.Picture;
using GraphicFrame = DocumentFormat.OpenXml.Presentation.GraphicFrame;
using BlipFill = DocumentFormat.OpenXml.Presentation.BlipFill;
using ShapeProperties = DocumentFormat.OpenXml.Presentation.ShapeProperties;
using Transform = DocumentFormat.OpenXml.Presentation.Transform;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using NonVisualPictureProperties = DocumentFormat.OpenXml.Presentation.NonVisualPictureProperties;
using NonVisualPictureDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualPictureDrawingProperties;
using NonVisualGraphicFrameProperties = DocumentFormat.OpenXml.Presentation.NonVisualGraphicFrameProperties;
using NonVisualGraphicFrameDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualGraphicFrameDrawingProperties;
using Media = DocumentFormat.OpenXml.Office2010.PowerPoint.Media;
using UseLocalDpi = DocumentFormat.OpenXml.Office2010.Drawing.UseLocalDpi;

namespace UiPath.Presentations;

/// <summary>
/// Each instance is bound to one Slide element and the package that owns it. The path field and
/// SlidePosition feed the not-found messages built by the lookup helpers.
/// </summary>
internal class PptOpenXmlSlide : IPptOpenXmlSlide
{
    /// <summary>
    /// Root of the slide XML. Every lookup and edit starts from its descendants, and its SlidePart
    /// is where new image, media and relationship parts are attached.
    /// </summary>
    private readonly Slide _slide;
    /// <summary>
    /// Package used to create media data parts, to count the presentation's slides and to reach the
    /// presentation part for saving.
    /// </summary>
    protected readonly PresentationDocument _presentationDocument;
    /// <summary>
    /// Owning document wrapper; the package field above is taken from it when the instance is
    /// built.
    /// </summary>
    protected readonly PptOpenXmlDocument _pptOpenXmlDocument;
    /// <summary>
    /// Used only to make not-found error messages name the file.
    /// </summary>
    private readonly string _presentationPath;
    /// <summary>
    /// Position supplied by the creator; it appears in the not-found messages.
    /// </summary>
    public int SlidePosition { get; private set; }

    /// <summary>
    /// The package is read from the wrapper rather than passed separately, so both fields always
    /// refer to the same document.
    /// </summary>
    internal PptOpenXmlSlide(PptOpenXmlDocument pptOpenXmlDocument, string presentationPath, Slide slide, int slidePosition)
    {
        this._pptOpenXmlDocument = pptOpenXmlDocument;
        this._presentationDocument = pptOpenXmlDocument.PresentationDocument;
        this._slide = slide;
        this._presentationPath = presentationPath;
        this.SlidePosition = slidePosition;
    }

    /// <summary>
    /// Appends text as a new run at the end of the shape's last paragraph. With clearExisting the
    /// old runs are blanked first, so the new text effectively replaces what was there while
    /// paragraphs and empty runs stay behind. An unknown shape name throws before anything changes.
    /// </summary>
    public void AddTextToShape(string shapeName, string text, bool clearExisting)
    {
        DoActionForShape(shapeName,
                         shape =>
                         {
                             if (clearExisting)
                                 RemoveTextFromShape(shape);

                             // Only the last paragraph receives the text; earlier paragraphs keep
                             // their runs, emptied or not.
                             var par = shape.Descendants<Paragraph>().LastOrDefault();
                             // The new run is built without run properties, so no explicit
                             // formatting is set on it.
                             var run = new Run
                             {
                                 Text = new Text()
                             };
                             run.Text.Text = text;
                             // The end-of-paragraph run properties have to stay the paragraph's
                             // last child. An existing one is detached here and re-added after the
                             // new run, and when none exists a blank one is created, so the
                             // paragraph always ends with one.
                             var paragraphMarkRunProperties = par.Descendants<EndParagraphRunProperties>().FirstOrDefault();
                             if (paragraphMarkRunProperties != null)
                             {
                                 par.RemoveChild(paragraphMarkRunProperties);
                             }
                             else
                             {
                                 paragraphMarkRunProperties = new EndParagraphRunProperties();
                             }
                             par.AppendChild(run);
                             par.AppendChild(paragraphMarkRunProperties);
                         });
        _presentationDocument.PresentationPart.Presentation.Save();
    }

    /// <summary>
    /// Concatenates every run's text across all paragraphs with no separator, so paragraphs "Hello"
    /// and "World" come back as "HelloWorld". Line breaks and fields are not runs and add nothing.
    /// </summary>
    public string GetTextFromShape(string shapeName)
    {
        string GetTextFromShape(Shape shape)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Run run in shape.Descendants<Run>())
            {
                // A run without a text element contributes an empty string instead of failing.
                sb.Append(run.Text?.Text ?? string.Empty);
            }
            return sb.ToString() ?? string.Empty;
        }

        // Uses the default throws=true, so a name that matches no p:sp raises the shape-not-found
        // error instead of returning empty text.
        return GetValueFromShape(shapeName, GetTextFromShape);
    }

    /// <summary>
    /// Returns the number of occurrences replaced on the whole slide. oldText is used unescaped as
    /// a regular expression, so metacharacters keep their regex meaning. wholeWordsOnly wraps it in
    /// \b anchors, so "cat" becomes \bcat\b and "category" is skipped.
    /// </summary>
    public int ReplaceText(string oldText, string newText, bool matchCase, bool wholeWordsOnly, bool replaceAll)
    {
        var occurances = 0;
        var replacementExpression = wholeWordsOnly ? "\\b" + oldText + "\\b" : oldText;

        // Paragraphs are visited in document order across every shape and table cell on the slide.
        foreach (Paragraph paragraph in _slide.Descendants<Paragraph>())
        {
            // With replaceAll off, the paragraph helper is told to stop after its first completed
            // occurrence.
            occurances += ReplaceTextInParagraph(paragraph, replacementExpression, newText, matchCase, !replaceAll);

            // Without replaceAll the walk also stops at the first paragraph that reported any
            // replacement, so later paragraphs are never touched.
            if (!replaceAll && occurances > 0)
                break;
        }
        // The slide is saved even when nothing matched.
        _slide.Save();

        return occurances;
    }

    /// <summary>
    /// Builds "theme\layout" from the master's theme name and the layout's common slide data name,
    /// for example "Brand\Title Only". A missing name on either side is reported as a malformed
    /// presentation rather than returned as empty.
    /// </summary>
    public string GetLayoutName()
    {
        var layoutName = _slide.SlidePart.SlideLayoutPart.SlideLayout?.CommonSlideData?.Name?.Value;
        if (layoutName == null)
        {
            throw new PptOpenXmlException(Presentations.Properties.UiPath_Presentations.OpenXml_MalformedPresentation);
        }

        var themeName = _slide.SlidePart.SlideLayoutPart.SlideMasterPart?.ThemePart?.Theme?.Name;
        if (themeName == null)
        {
            throw new PptOpenXmlException(Presentations.Properties.UiPath_Presentations.OpenXml_MalformedPresentation);
        }

        return $"{themeName}\\{layoutName}";
    }

    /// <summary>
    /// Finds matches in the paragraph's flattened InnerText and records each as a [start, end)
    /// pair. It then walks the runs with a running character offset and maps each pair back onto
    /// the runs it spans, trimming or blanking them so the replacement lands in the run where the
    /// match began and keeps that run's formatting. Returns how many occurrences were consumed.
    /// </summary>
    private int ReplaceTextInParagraph(Paragraph paragraph, string textToSearch, string replacementText, bool matchCase, bool onlyFirstOccurrence)
    {
        if (paragraph.InnerText == null)
            return 0;

        var innerText = paragraph.InnerText;

        // The arrays hold as many slots as non-overlapping matches of the pattern string's length
        // could fit: 10 characters and a 3-character pattern give 10/3+1 = 4. Unused slots stay 0,
        // and a pair [0,0) satisfies none of the four cases below, so later runs are left alone.
        var occStart = new int[innerText.Length / textToSearch.Length + 1];
        var occEnd = new int[innerText.Length / textToSearch.Length + 1];

        var u = 0;
        RegexOptions regexOptions = matchCase ? RegexOptions.None : RegexOptions.IgnoreCase;

        // Each match becomes a pair. With text "abcdef" and pattern "bcde" the only pair is [1,
        // 5).
        foreach (Match match in Regex.Matches(innerText, textToSearch, regexOptions))
        {
            if (!match.Success)
                continue;

            occStart[u] = match.Index;
            occEnd[u] = occStart[u] + match.Length;
            u += 1;
        }

        // count is the offset of the current run's first character in InnerText, and occurrences
        // indexes the pair being mapped. The two flags record that the start and end pieces of
        // that pair have been rewritten.
        var count = 0;
        var occurrences = 0;
        var localstart = false;
        var localend = false;

        foreach (Run run in paragraph.Descendants<Run>())
        {
            // The original length is kept because the branches below rewrite run.Text.Text, while
            // the offset must advance by what the run held before the edit.
            var currentValue = run.Text.Text;

            // Case 1: the match starts in this run and continues past its end. The run keeps its
            // text before the match and gains the whole replacement; with runs "ab", "cd", "ef"
            // and pair [1,5), the first run becomes "a" plus the replacement.
            if (count <= occStart[occurrences] && count + currentValue.Length > occStart[occurrences] && count + currentValue.Length < occEnd[occurrences])
            {
                run.Text.Text = run.Text.Text.Substring(0, occStart[occurrences] - count) + replacementText;
                localstart = true;
            }

            // Case 2: the match began in an earlier run and ends in this one, so only the text
            // after the match survives. In the example, "ef" at offset 4 keeps Substring(5-4),
            // that is "f".
            if (count > occStart[occurrences] && count <= occEnd[occurrences] && count + currentValue.Length >= occEnd[occurrences])
            {
                run.Text.Text = run.Text.Text.Substring(occEnd[occurrences] - count);
                localend = true;

            }

            // Case 3: the run lies wholly inside the match, like "cd" at offset 2, so it is
            // emptied but left in the paragraph.
            if (count > occStart[occurrences] && count < occEnd[occurrences] && count + currentValue.Length < occEnd[occurrences])
            {
                run.Text.Text = string.Empty;
            }


            // Case 4: the whole match sits inside this run, so the regex is applied to the run
            // text directly. localCount counts every match the callback sees in the run, and in
            // first-only mode only the first of them is replaced.
            if (count <= occStart[occurrences] && count + currentValue.Length > occStart[occurrences] && count < occEnd[occurrences] && count + currentValue.Length >= occEnd[occurrences])
            {
                var localCount = 0;
                var replacedText = Regex.Replace(run.Text.Text, textToSearch, m =>
                {
                    if (onlyFirstOccurrence)
                    {
                        localCount++;
                        return localCount == 1 ? replacementText : m.Value;
                    }

                    localCount++;
                    return replacementText;
                }, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);

                run.Text.Text = replacedText;
                localstart = localend = true;
                // Together with the +1 below, occurrences advances by localCount, stepping past
                // the pairs that were handled inside this single run.
                occurrences += localCount - 1;
            }

            // An occurrence counts as finished only once both its start and end pieces were
            // handled, possibly in different runs. The flags then reset for the next pair.
            if (localstart & localend)
            {
                occurrences += 1;
                localstart = localend = false;
            }

            // In first-only mode the run walk ends as soon as one occurrence is complete.
            if (onlyFirstOccurrence && occurrences == 1)
                break;

            count += currentValue.Length;
        }

        // The count returned here is summed per paragraph by ReplaceText.
        return occurrences;
    }

    /// <summary>
    /// Blanks the text of every run in every text body of the shape but leaves paragraphs, runs and
    /// their properties in place, so AddTextToShape still finds a last paragraph afterwards. A null
    /// shape, or one without any paragraph, is left unchanged.
    /// </summary>
    private void RemoveTextFromShape(Shape shape)
    {
        if (shape == null)
            return;

        var paragraph = shape.Descendants<Paragraph>().LastOrDefault();

        if (paragraph == null)
            return;

        foreach (var textBox in shape.Descendants<TextBody>().Where(textBody => textBody != null))
        {
            foreach (var par in textBox.Descendants<Paragraph>().Where(par => par != null))
            {
                foreach (var run in par.Descendants<Run>())
                {
                    // Runs without a text element are skipped instead of being given one.
                    if (run?.Text != null)
                        run.Text.Text = "";
                }
            }
        }
    }

    /// <summary>
    /// Matches only p:sp shapes, so pictures and graphic frames with the same name are not found
    /// here. With throws=false a missing name yields null.
    /// </summary>
    private Shape GetShapeByName(string shapeName, bool throws = true)
    {
        return GetValueFromShape(shapeName, s => s, throws);
    }

    /// <summary>
    /// Runs the action on the first p:sp in document order whose name matches, including shapes
    /// nested inside groups, and ignores any later duplicates. A miss throws the not-found error
    /// with the name, slide position and path.
    /// </summary>
    private void DoActionForShape(string shapeName, Action<Shape> shapeAction)
    {
        foreach (var currentShape in _slide.Descendants<Shape>())
        {
            if (ShapeHasName(currentShape, shapeName))
            {
                shapeAction(currentShape);
                return;
            }
        }

        throw new PptOpenXmlException(string.Format(Presentations.Properties.UiPath_Presentations.PptSlide_Error_ShapeNotFound, shapeName, SlidePosition, _presentationPath));
    }

    /// <summary>
    /// Uses the same first-match search as DoActionForShape but returns the function's result. A
    /// miss throws, or returns default(T) when throws is false.
    /// </summary>
    private T GetValueFromShape<T>(string shapeName, Func<Shape, T> shapeFunc, bool throws = true)
    {
        foreach (var currentShape in _slide.Descendants<Shape>())
        {
            if (ShapeHasName(currentShape, shapeName))
                return shapeFunc(currentShape);
        }

        if (throws)
            throw new PptOpenXmlException(string.Format(Presentations.Properties.UiPath_Presentations.PptSlide_Error_ShapeNotFound, shapeName, SlidePosition, _presentationPath));

        return default(T);
    }

    /// <summary>
    /// Compares the non-visual drawing name using InvariantCulture, which is case-sensitive, so
    /// "Title 1" does not match "title 1". A shape without a name never matches.
    /// </summary>
    private bool ShapeHasName(Shape shape, string shapeName)
    {
        var name = shape.NonVisualShapeProperties?.NonVisualDrawingProperties?.Name?.ToString();
        return name != null && string.Equals(name, shapeName, StringComparison.InvariantCulture);
    }

    /// <summary>
    /// Chooses a handler by file suffix. Five image suffixes go to InsertImage with one of four
    /// image part types, seven video suffixes go to AddVideoToPresentation and three audio suffixes
    /// go to AddAudioToPresentation, each with a content type and extension for the media part.
    /// left, top, width and height are in points, and a null keeps the replaced shape's value.
    /// </summary>
    public void ReplaceShapeWithMedia(string shapeName, string mediaPath, float? left, float? top, float? width, float? height, string newShapeName)
    {
        if (mediaPath.EndsWith(".png"))
        {
            InsertImage(shapeName, mediaPath, left, top, width, height, newShapeName, ImagePartType.Png);
        }
        else if (mediaPath.EndsWith(".jpg") || mediaPath.EndsWith(".jpeg"))
        {
            InsertImage(shapeName, mediaPath, left, top, width, height, newShapeName, ImagePartType.Jpeg);
        }
        else if (mediaPath.EndsWith(".gif"))
        {
            InsertImage(shapeName, mediaPath, left, top, width, height, newShapeName, ImagePartType.Gif);
        }
        else if (mediaPath.EndsWith(".bmp"))
        {
            InsertImage(shapeName, mediaPath, left, top, width, height, newShapeName, ImagePartType.Bmp);
        }
        else if (mediaPath.EndsWith(".mp4"))
        {
            AddVideoToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "video/mp4", ".mp4");
        }
        else if (mediaPath.EndsWith(".wmv"))
        {
            AddVideoToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "video/x-ms-wmv", "wmv");
        }
        else if (mediaPath.EndsWith(".m4v"))
        {
            AddVideoToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "video/m4v", ".m4v");
        }
        else if (mediaPath.EndsWith(".avi"))
        {
            AddVideoToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "video/avi", ".avi");
        }
        else if (mediaPath.EndsWith(".mov"))
        {
            AddVideoToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "video/mov", ".mov");
        }
        else if (mediaPath.EndsWith(".mpeg"))
        {
            AddVideoToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "video/mpeg", ".mpeg");
        }
        else if (mediaPath.EndsWith(".mpg"))
        {
            AddVideoToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "video/x-ms-mpg", ".mpg");
        }
        else if (mediaPath.EndsWith(".wav"))
        {
            AddAudioToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "audio/wav", ".wav");
        }
        else if (mediaPath.EndsWith(".mp3"))
        {
            AddAudioToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "audio/mp3", ".mp3");
        }
        else if (mediaPath.EndsWith(".wma"))
        {
            AddAudioToPresentation(shapeName, mediaPath, left, top, width, height, newShapeName, "audio/wma", ".wma");
        }
        else
        {
            // Any other suffix ends here before the slide is touched, including upper-case ones
            // such as "clip.MP4", because the EndsWith checks above are case-sensitive.
            throw new PptOpenXmlException("Unsupported file type");
        }
    }

    /// <summary>
    /// Builds the picture and timing XML first, with relationship ids chosen up front, and then
    /// creates the parts those ids name. These are a thumbnail image read from an embedded resource
    /// and one media data part bound to the slide under two ids, the video link and the media
    /// embed.
    /// </summary>
    private void AddVideoToPresentation(string shapeName, string videoFilePath, float? left, float? top, float? width, float? height, string newShapeName, string contentType, string extension)
    {
        var a = Assembly.GetExecutingAssembly();
        const string playButton = "UiPath.Presentations.Portable.Resources.BlackFrame.png";

        // shapeId starts at the shape tree's child count minus one and is bumped once per id, with
        // the slide count as a prefix. With 3 slides and 6 tree children the ids are imgId35,
        // vidId36 and medId37; they must not clash with existing relationship ids of this slide
        // part.
        var shapeId = _slide.SlidePart.Slide.Descendants<ShapeTree>().First().ChildElements.Count - 1;

        var totalSlides = _presentationDocument.PresentationPart.Presentation.SlideIdList.Count();

        var imgId = $"imgId{totalSlides}{shapeId++}";
        var vidId = $"vidId{totalSlides}{shapeId++}";
        var medId = $"medId{totalSlides}{shapeId++}";

        // Called before the parts exist, since the generated XML only refers to the three ids that
        // the following calls bind. It throws when shapeName is not a p:sp, and in that case no
        // part has been added yet.
        GenerateSlidePartDetails(shapeName, imgId, vidId, medId, left, top, width, height, newShapeName);

        //add thumbnail
        _slide.SlidePart.AddNewPart<ImagePart>("image/png", imgId).FeedData(a.GetManifestResourceStream(playButton));

        //add video
        var video = _presentationDocument.CreateMediaDataPart(contentType, extension);
        // The media data part is created on the package and filled from the file, and the stream
        // is closed once FeedData returns.
        var mediaStream = File.OpenRead(videoFilePath);
        video.FeedData(mediaStream);
        mediaStream.Close();

        // The same media part is related twice: as a video reference under vidId for the videoFile
        // link, and as a media reference under medId for the p14:media element.
        _slide.SlidePart.AddVideoReferenceRelationship(video, vidId);
        _slide.SlidePart.AddMediaReferenceRelationship(video, medId);
    }

    /// <summary>
    /// Follows the same steps as the video path with a different thumbnail resource. The audio file
    /// is still bound through a video reference and a media reference, and the generated XML uses
    /// the same videoFile element.
    /// </summary>
    public void AddAudioToPresentation(string shapeName, string videoFilePath, float? left, float? top, float? width, float? height, string newShapeName, string contentType, string extension)
    {
        var a = Assembly.GetExecutingAssembly();
        const string playButton = "UiPath.Presentations.Portable.Resources.Sound.png";

        // Ids are formed by the same slide-count-plus-counter scheme as in AddVideoToPresentation.
        var shapeId = _slide.SlidePart.Slide.Descendants<ShapeTree>().First().ChildElements.Count - 1;
        var totalSlides = _presentationDocument.PresentationPart.Presentation.SlideIdList.Count();

        var imgId = $"imgId{totalSlides}{shapeId++}";
        var vidId = $"vidId{totalSlides}{shapeId++}";
        var medId = $"medId{totalSlides}{shapeId++}";

        GenerateSlidePartDetails(shapeName, imgId, vidId, medId, left, top, width, height, newShapeName);

        //add thumbnail
        _slide.SlidePart.AddNewPart<ImagePart>("image/png", imgId).FeedData(a.GetManifestResourceStream(playButton));

        //add media
        var video = _presentationDocument.CreateMediaDataPart(contentType, extension);
        var mediaStream = File.OpenRead(videoFilePath);
        video.FeedData(mediaStream);
        mediaStream.Close();

        _slide.SlidePart.AddVideoReferenceRelationship(video, vidId);
        _slide.SlidePart.AddMediaReferenceRelationship(video, medId);
    }

    /// <summary>
    /// Appends a p:pic that shows the thumbnail, links the media and is placed like the shape it
    /// replaces. It then appends a timing tree that wires clicks to play and pause, and finally
    /// removes the old shape. Reading the old shape's transform and placeholder before removal lets
    /// the media take over its place.
    /// </summary>
    private void GenerateSlidePartDetails(string shapeName, string imgEmbedId, string videoEmbedId, string mediaEmbedId, float? left, float? top, float? width, float? height, string newShapeName)
    {
        // Throws when no p:sp has this name, so the geometry lookups below always work on a real
        // shape.
        var existingShape = GetShapeByName(shapeName);
        var slidePart = _slide.SlidePart;
        var shapeTree = slidePart.Slide.GetFirstChild<CommonSlideData>().GetFirstChild<ShapeTree>();

        //generate structure for media file
        var generatedPicture = new Picture();

        // p14:media carries the media relationship id, and its namespace prefix is declared on the
        // element itself so it serializes with that prefix.
        var media = new Media { Embed = mediaEmbedId };
        media.AddNamespaceDeclaration("p14", "http://schemas.microsoft.com/office/powerpoint/2010/main");

        // The picture's Id is fixed at 4, the shape id every target in the timing tree uses. The
        // click hyperlink with the media action and the videoFile link under vidId tie the picture
        // to its media, and the name falls back to shapeName when no new name is given.
        generatedPicture.Append(new NonVisualPictureProperties(
            new NonVisualDrawingProperties
            {
                Name = newShapeName ?? shapeName,
                Id = 4,

                HyperlinkOnClick = new HyperlinkOnClick { Id = "", Action = "ppaction://media" },

                NonVisualDrawingPropertiesExtensionList
                    = new NonVisualDrawingPropertiesExtensionList(
                        new NonVisualDrawingPropertiesExtension(
                            OpenXmlUnknownElements.Create("<a16:creationId xmlns:a16=\"http://schemas.microsoft.com/office/drawing/2014/main\" id=\"{4C2EDE09-6366-45E2-898C-FAD272B57F3F}\" />"))
                        {
                            Uri = "{FF2B5EF4-FFF2-40B4-BE49-F238E27FC236}"
                        })
            },
            new NonVisualPictureDrawingProperties(
                new PictureLocks
                {
                    NoChangeAspect = true
                }),
            new ApplicationNonVisualDrawingProperties(
                new VideoFromFile
                {
                    Link = videoEmbedId
                },
                new ApplicationNonVisualDrawingPropertiesExtensionList(
                    new ApplicationNonVisualDrawingPropertiesExtension(media)
                {
                    Uri = "{DAA4B4D4-6D71-4841-9C94-3DE7FCFB9230}"
                }))));

        // The blip shows the thumbnail stored under imgEmbedId, stretched to fill the picture
        // frame.
        generatedPicture.Append(new BlipFill(new Blip
        {
            Embed = imgEmbedId
        },
        new Stretch(new FillRectangle())));

        var shapeProp = new ShapeProperties();
        // When the old shape is a placeholder, its type, size and index select a default frame
        // from PlaceholderDefaults. That frame is used when the shape has no transform of its own.
        var existingPlaceholderShape = existingShape?.Descendants<PlaceholderShape>().FirstOrDefault();
        existingPlaceholderShape = existingPlaceholderShape ?? null;

        Transform2D defaultPlaceholderSizeAndPosition = null;
        if (existingPlaceholderShape is not null)
        {
            // A missing index is treated as 0, a missing type as Body and a missing size as Full
            // before the default frame is chosen.
            var existingPlaceholderShapeIndex = existingPlaceholderShape.Index?.Value ?? 0;

            defaultPlaceholderSizeAndPosition = PlaceholderDefaults.GetDefaultPlaceholderSizeAndPosition(
                                                    existingPlaceholderShape.Type ?? PlaceholderValues.Body,
                                                    existingPlaceholderShape.Size ?? PlaceholderSizeValues.Full,
                                                    existingPlaceholderShapeIndex);
        }

        // Each dimension takes the first value available: the caller's points times 12700 EMUs per
        // point, then the old shape's transform, then the placeholder default, then a fixed
        // constant. The cast truncates before scaling, so a width of 150.9 gives 150 × 12700 =
        // 1905000 EMUs.
        var realWidth = width != null
            ? (long)width.Value * 12700L
            : existingShape?.ShapeProperties.Transform2D?.Extents?.Cx?.Value
            ?? defaultPlaceholderSizeAndPosition?.Extents?.Cx?.Value
            ?? 8128000L;

        var realHeight = height != null
            ? (long)height.Value * 12700L
            : existingShape?.ShapeProperties.Transform2D?.Extents?.Cy?.Value
            ?? defaultPlaceholderSizeAndPosition?.Extents?.Cy?.Value
            ?? 1112520L;

        // Offsets follow the same order. The explicit branch is wrapped in Int64Value so both arms
        // of the conditional share the type of Offset.X.
        var realLeft = left != null
            ? (Int64Value)((long)left.Value * 12700L)
            : existingShape?.ShapeProperties.Transform2D?.Offset?.X
            ?? defaultPlaceholderSizeAndPosition?.Offset?.X?.Value
            ?? 2032000L;

        var realTop = top != null
            ? (Int64Value)((long)top.Value * 12700L)
            : existingShape?.ShapeProperties.Transform2D?.Offset?.Y
            ?? defaultPlaceholderSizeAndPosition?.Offset?.Y?.Value
            ?? 1112520L;

        // Offset is written before Extents inside the transform, the child order the schema
        // requires.
        shapeProp.Transform2D = new Transform2D(
            new Offset
            {
                X = realLeft,
                Y = realTop
            },
            new Extents
            {
                Cx = realWidth,
                Cy = realHeight
            }
        );

        // The frame gets rectangle geometry with an empty adjust value list.
        shapeProp.Append(new PresetGeometry(new AdjustValueList())
        {
            Preset = ShapeTypeValues.Rectangle
        });

        generatedPicture.Append(shapeProp);

        // Appended at the end of the shape tree, so the media is drawn above every other shape
        // rather than at the replaced shape's depth.
        shapeTree.Append(generatedPicture);

        // Must equal the picture Id set above, because every ShapeTarget in the timing tree refers
        // to the shape by this id.
        var timingShapeId = 4;

        // The timing root holds two concurrent sequences. The main sequence's click effect sends
        // playFrom(0.0) to the shape, and an interactive sequence triggered by clicking the shape
        // sends togglePause. A media node for the shape with volume 80000 sits between them, and
        // each time node id from 1 to 12 is used once.
        var timing = new Timing(
            new TimeNodeList(
                new ParallelTimeNode(
                    new CommonTimeNode(
                        new ChildTimeNodeList(
                            new SequenceTimeNode(
                                new CommonTimeNode(
                                    new ChildTimeNodeList(
                                        new ParallelTimeNode(
                                            new CommonTimeNode(
                                                new StartConditionList(
                                                    new Condition
                                                    {
                                                        Delay = "indefinite"
                                                    }),
                                                new ChildTimeNodeList(
                                                    new ParallelTimeNode(
                                                        new CommonTimeNode(
                                                            new StartConditionList(
                                                                new Condition
                                                                {
                                                                    Delay = "0"
                                                                }),
                                                            new ChildTimeNodeList(
                                                                new ParallelTimeNode(
                                                                    new CommonTimeNode(
                                                                        new StartConditionList(
                                                                            new Condition
                                                                            {
                                                                                Delay = "0"
                                                                            }),
                                                                        new ChildTimeNodeList(
                                                                            new Command(
                                                                                new CommonBehavior(
                                                                                    new CommonTimeNode
                                                                                    {
                                                                                        Id = 6,
                                                                                        Duration = "2367",
                                                                                        Fill = TimeNodeFillValues.Hold
                                                                                    },
                                                                                    new TargetElement(
                                                                                        new ShapeTarget
                                                                                        {
                                                                                            ShapeId = timingShapeId.ToString()
                                                                                        })))
                                                                            {
                                                                                // Main-sequence click effect: a call command that
                                                                                // starts the media from position 0.0.
                                                                                Type = CommandValues.Call,
                                                                                CommandName = "playFrom(0.0)"
                                                                            }))
                                                                    {
                                                                        Id = 5,
                                                                        PresetId = 1,
                                                                        PresetClass = TimeNodePresetClassValues.MediaCall,
                                                                        PresetSubtype = 0,
                                                                        Fill = TimeNodeFillValues.Hold,
                                                                        NodeType = TimeNodeValues.ClickEffect
                                                                    })))
                                                        {
                                                            Id = 4,
                                                            Fill = TimeNodeFillValues.Hold
                                                        })))
                                            {
                                                Id = 3,
                                                Fill = TimeNodeFillValues.Hold
                                            })))
                                {
                                    // Main sequence node; its previous and next conditions respond
                                    // to OnPrevious and OnNext events aimed at the slide.
                                    Id = 2,
                                    Duration = "indefinite",
                                    NodeType = TimeNodeValues.MainSequence
                                },
                                new PreviousConditionList(
                                    new Condition
                                    {
                                        Event = TriggerEventValues.OnPrevious,
                                        Delay = "0",
                                        TargetElement = new TargetElement(
                                            new SlideTarget())
                                    }),
                                new NextConditionList(
                                    new Condition
                                    {
                                        Event = TriggerEventValues.OnNext,
                                        Delay = "0",
                                        TargetElement = new TargetElement(
                                            new SlideTarget())
                                    }))
                            {
                                Concurrent = true,
                                NextAction = NextActionValues.Seek
                            },
                            new Video(
                                new CommonMediaNode(
                                    new CommonTimeNode(
                                        new StartConditionList(
                                            new Condition
                                            {
                                                Delay = "indefinite"
                                            }))
                                    {
                                        // Media node for the target shape; it has no time-based
                                        // start of its own.
                                        Id = 7,
                                        Fill = TimeNodeFillValues.Hold,
                                        Display = false
                                    }, new TargetElement(
                                        new ShapeTarget
                                        {
                                            ShapeId = timingShapeId.ToString()
                                        })
                                        )
                                {
                                    Volume = 80000
                                }),
                            new SequenceTimeNode(
                                new CommonTimeNode(
                                    new StartConditionList(
                                        new Condition
                                        {
                                            Event = TriggerEventValues.OnClick,
                                            Delay = "0",
                                            TargetElement = new TargetElement(
                                                new ShapeTarget
                                                {
                                                    ShapeId = timingShapeId.ToString(),
                                                }
                                            ),
                                        }
                                    ),
                                    new EndSync(
                                        new RuntimeNodeTrigger
                                        {
                                            Val = TriggerRuntimeNodeValues.All
                                        })
                                    {
                                        // The interactive sequence ends once all of its runtime
                                        // child nodes have ended.
                                        Event = TriggerEventValues.End,
                                        Delay = "0"
                                    },
                                    new ChildTimeNodeList(
                                        new ParallelTimeNode(
                                            new CommonTimeNode(
                                                new StartConditionList(
                                                    new Condition
                                                    {
                                                        Delay = "0"
                                                    }),
                                                new ChildTimeNodeList(
                                                    new ParallelTimeNode(
                                                        new CommonTimeNode(
                                                            new StartConditionList(
                                                                new Condition
                                                                {
                                                                    Delay = "0"
                                                                }),
                                                            new ChildTimeNodeList(
                                                                new ParallelTimeNode(
                                                                    new CommonTimeNode(
                                                                        new StartConditionList(
                                                                            new Condition()
                                                                            {
                                                                                Delay = "0"
                                                                            }
                                                                        ), new ChildTimeNodeList(
                                                                            new Command(
                                                                                new CommonBehavior(
                                                                                    new CommonTimeNode
                                                                                    {
                                                                                        Id = 12,
                                                                                        Duration = "1",
                                                                                        Fill = TimeNodeFillValues.Hold
                                                                                    },
                                                                                    new TargetElement(
                                                                                        new ShapeTarget()
                                                                                        {
                                                                                            ShapeId = timingShapeId.ToString()
                                                                                        }
                                                                                    )
                                                                                )
                                                                            )
                                                                            {
                                                                                // Interactive click effect: a call command that
                                                                                // pauses or resumes the media.
                                                                                Type = CommandValues.Call,
                                                                                CommandName = "togglePause"
                                                                            }))
                                                                    {
                                                                        Id = 11,
                                                                        PresetId = 2,
                                                                        PresetClass = TimeNodePresetClassValues.MediaCall,
                                                                        PresetSubtype = 0,
                                                                        Fill = TimeNodeFillValues.Hold,
                                                                        NodeType = TimeNodeValues.ClickEffect
                                                                    })))
                                                        {
                                                            Id = 10,
                                                            Fill = TimeNodeFillValues.Hold
                                                        })))
                                            {
                                                Id = 9,
                                                Fill = TimeNodeFillValues.Hold
                                            })))
                                {
                                    // Interactive sequence node, restartable only when not active
                                    // and carrying the cancelBubble event filter.
                                    Id = 8,
                                    Restart = TimeNodeRestartValues.WhenNotActive,
                                    Fill = TimeNodeFillValues.Hold,
                                    EventFilter = "cancelBubble",
                                    NodeType = TimeNodeValues.InteractiveSequence,
                                },
                                new NextConditionList(
                                    new Condition
                                    {
                                        Event = TriggerEventValues.OnClick,
                                        Delay = "0",
                                        TargetElement = new TargetElement(
                                            new ShapeTarget
                                            {
                                                ShapeId = timingShapeId.ToString()
                                            }
                                        )
                                    }
                                )
                            )
                            {
                                Concurrent = true,
                                NextAction = NextActionValues.Seek
                            }))
                    {
                        Id = 1,
                        Duration = "indefinite",
                        Restart = TimeNodeRestartValues.Never,
                        NodeType = TimeNodeValues.TmingRoot
                    })));

        // The timing element is appended to the slide after the picture is already in the shape
        // tree.
        slidePart.Slide.Append(timing);

        // The old shape is removed last, after its transform and placeholder data have been read.
        existingShape?.Remove();
    }

    /// <summary>
    /// Adds the file as an image part of the given type and builds a p:pic whose blip points at
    /// that part. The picture is placed by the same chain as media, appended to the shape tree, and
    /// then the old shape is removed. The lookup runs first, so a missing shape name throws before
    /// any part is created.
    /// </summary>
    private void InsertImage(string shapeName, string mediaPath, float? left, float? top, float? width, float? height, string newShapeName, PartTypeInfo imagePartType)
    {
        var existingShape = GetShapeByName(shapeName);
        var slidePart = _slide.SlidePart;
        var imgPart = slidePart.AddImagePart(imagePartType);

        // The file stream is disposed as soon as FeedData returns.
        using (var fileStream = File.OpenRead(mediaPath))
            imgPart.FeedData(fileStream);

        var shapeTree = slidePart.Slide.Descendants<ShapeTree>().First();

        //generate structure for media file
        var generatedPicture = new Picture();

        generatedPicture.NonVisualPictureProperties = new NonVisualPictureProperties();
        // The Id is the shape tree's child count minus one at this moment, for example 8 for a
        // tree with 9 children.
        generatedPicture.NonVisualPictureProperties.Append(new NonVisualDrawingProperties { Name = newShapeName ?? shapeName, Id = (uint)(shapeTree.ChildElements.Count - 1) });

        var nonVisualPictureDrawingProperties = new NonVisualPictureDrawingProperties();
        nonVisualPictureDrawingProperties.Append(new PictureLocks { NoChangeAspect = true });

        generatedPicture.NonVisualPictureProperties.Append(nonVisualPictureDrawingProperties);
        generatedPicture.NonVisualPictureProperties.Append(new ApplicationNonVisualDrawingProperties());

        var blipFill = new BlipFill();
        // The blip embeds the image through the relationship id that the slide part assigned to
        // the new image part.
        var blip = new Blip { Embed = slidePart.GetIdOfPart(imgPart) };
        var blipExtensionList = new BlipExtensionList();
        // A useLocalDpi extension set to false is attached to the blip, with its a14 prefix
        // declared on the element itself.
        var blipExtension = new BlipExtension { Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}" };
        var useLocalDpi = new UseLocalDpi { Val = false };
        useLocalDpi.AddNamespaceDeclaration("a14", "http://schemas.microsoft.com/office/drawing/2010/main");
        blipExtension.Append(useLocalDpi);
        blipExtensionList.Append(blipExtension);
        blip.Append(blipExtensionList);
        var stretch = new Stretch();
        stretch.Append(new FillRectangle());
        blipFill.Append(blip);
        blipFill.Append(stretch);
        generatedPicture.Append(blipFill);

        generatedPicture.ShapeProperties = new ShapeProperties();
        generatedPicture.ShapeProperties.Transform2D = new Transform2D();

        // Placement follows the same chain as GenerateSlidePartDetails: explicit points, then the
        // old transform, then the placeholder default, then a constant.
        var existingPlaceholderShape = existingShape?.Descendants<PlaceholderShape>().FirstOrDefault();
        existingPlaceholderShape = existingPlaceholderShape ?? null;
        Transform2D defaultPlaceholderSizeAndPosition = null;

        if (existingPlaceholderShape is not null)
        {
            var existingPlaceholderShapeIndex = existingPlaceholderShape.Index?.Value ?? 0;

            defaultPlaceholderSizeAndPosition = PlaceholderDefaults.GetDefaultPlaceholderSizeAndPosition(
                                                    existingPlaceholderShape.Type ?? PlaceholderValues.Body,
                                                    existingPlaceholderShape.Size ?? PlaceholderSizeValues.Full,
                                                    existingPlaceholderShapeIndex);
        }

        // For example, width 72 on a shape with its own transform gives Cx = 72 × 12700 = 914400,
        // while Cy, with no height given, is copied from the old shape's extents.
        var realWidth = width != null
            ? (long)width.Value * 12700L
            : existingShape?.ShapeProperties.Transform2D?.Extents?.Cx?.Value
            ?? defaultPlaceholderSizeAndPosition?.Extents?.Cx?.Value
            ?? 8128000L;

        var realHeight = height != null
            ? (long)height.Value * 12700L
            : existingShape?.ShapeProperties.Transform2D?.Extents?.Cy?.Value
            ?? defaultPlaceholderSizeAndPosition?.Extents?.Cy?.Value
            ?? 1112520L;

        var realLeft = left != null
            ? (Int64Value)((long)left.Value * 12700L)
            : existingShape?.ShapeProperties.Transform2D?.Offset?.X
            ?? defaultPlaceholderSizeAndPosition?.Offset?.X?.Value
            ?? 2032000L;

        var realTop = top != null
            ? (Int64Value)((long)top.Value * 12700L)
            : existingShape?.ShapeProperties.Transform2D?.Offset?.Y
            ?? defaultPlaceholderSizeAndPosition?.Offset?.Y?.Value
            ?? 1112520L;

        // Offset is appended before Extents, matching the transform's required child order.
        generatedPicture.ShapeProperties.Transform2D.Append(new Offset
        {
            X = realLeft,
            Y = realTop
        });

        generatedPicture.ShapeProperties.Transform2D.Append(new Extents
        {
            Cx = realWidth,
            Cy = realHeight
        });

        generatedPicture.ShapeProperties.Append(new PresetGeometry
        {
            Preset = ShapeTypeValues.Rectangle
        });

        // Appended last in the tree, so the image is drawn in front of every other shape.
        shapeTree.Append(generatedPicture);

        // Removed only after its geometry and placeholder data were read above.
        existingShape?.Remove();
    }

    /// <summary>
    /// A graphic frame holding a table of that name takes priority; otherwise only a p:sp is
    /// changed, and a picture or non-table frame is left as it is. fontSize is written straight
    /// into DrawingML's sz value, which counts hundredths of a point, so 2400 means 24 pt.
    /// </summary>
    public void ChangeFontSizeOfShape(string shapeName, int fontSize)
    {
        var tableShape = GetTable(shapeName);
        // Runs before the table check, so a name that matches no shape, picture or frame throws
        // here.
        var shapeElement = GetElementByName(shapeName);

        void ChangeFontSize(Shape shape)
        {
            // Sets the size on every run and line break in the shape's own text body.
            // End-of-paragraph properties change only when they already carry a size, so no new
            // explicit size is introduced there.
            foreach (var para in shape.GetFirstChild<TextBody>().Descendants<Paragraph>())
            {
                foreach (var run in para.Descendants<Run>())
                {
                    if (run != null)
                        run.RunProperties.FontSize = fontSize;
                }

                foreach (var run in para.Descendants<Break>())
                {
                    if (run != null)
                        run.RunProperties.FontSize = fontSize;
                }

                var paragraphMarkRunProperties = para.GetFirstChild<EndParagraphRunProperties>();
                if (paragraphMarkRunProperties != null && paragraphMarkRunProperties.FontSize != null)
                {
                    paragraphMarkRunProperties.FontSize = fontSize;
                }
            }
        }

        void ChangeTableFontSize(PptOpenXmlTable tableElement)
        {
            // Within each cell only the first paragraph's first run and its end-paragraph
            // properties are resized; later runs and paragraphs keep their size.
            var table = tableElement.InnerTable;

            for (var j = 0; j < table?.Descendants<TableRow>().Count(); j++)
            {
                var row = table.Elements<TableRow>().ElementAt(j);

                for (var k = 0; k < row?.Descendants<TableCell>().Count(); k++)
                {
                    var cell = row.Elements<TableCell>().ElementAt(k);
                    var para = cell?.GetFirstChild<DocumentFormat.OpenXml.Drawing.TextBody>()?.GetFirstChild<Paragraph>();
                    var run = para?.GetFirstChild<Run>();
                    var paragraphMarkRunProperties = para?.GetFirstChild<EndParagraphRunProperties>();
                    if (run != null)
                    {
                        run.RunProperties.FontSize = fontSize;
                    }

                    if (paragraphMarkRunProperties != null && paragraphMarkRunProperties.FontSize != null)
                    {
                        paragraphMarkRunProperties.FontSize = fontSize;
                    }
                }
            }
        }

        if (tableShape != null)
        {
            ChangeTableFontSize(tableShape);
            return;
        }

        if (shapeElement is Shape)
        {
            DoActionForShape(shapeName, ChangeFontSize);
        }

    }

    /// <summary>
    /// Returns true when no explicit size in the checked places differs from fontSize. For a shape
    /// that means runs, breaks and end-paragraph properties; for a table, each cell's first
    /// paragraph's first run and end properties. A missing sz counts as matching, and an unknown
    /// name returns true because neither lookup throws here.
    /// </summary>
    public bool ShapeHasSameFontSize(string shapeName, int fontSize)
    {
        bool CompareFontSize(Shape shapeElement)
        {
            // Returns false on the first explicit size that differs, without scanning the rest.
            foreach (var para in shapeElement.GetFirstChild<TextBody>().Descendants<Paragraph>())
            {
                foreach (var run in para.Descendants<Run>())
                {
                    if (run != null && run.RunProperties.FontSize != null && run.RunProperties.FontSize.Value != fontSize)
                    {
                        return false;
                    }
                }

                foreach (var run in para.Descendants<Break>())
                {
                    if (run != null && run.RunProperties.FontSize != null && run.RunProperties.FontSize.Value != fontSize)
                    {
                        return false;
                    }
                }

                var paragraphMarkRunProperties = para.GetFirstChild<EndParagraphRunProperties>();
                if (paragraphMarkRunProperties != null && paragraphMarkRunProperties.FontSize != null && paragraphMarkRunProperties.FontSize.Value != fontSize)
                {
                    return false;
                }
            }

            return true;
        }

        bool CompareTableFontSize(PptOpenXmlTable tableElement)
        {
            var table = tableElement.InnerTable;

            for (var j = 0; j < table?.Descendants<TableRow>().Count(); j++)
            {
                var row = table.Elements<TableRow>().ElementAt(j);

                for (var k = 0; k < row?.Descendants<TableCell>().Count(); k++)
                {
                    var cell = row.Elements<TableCell>().ElementAt(k);
                    var para = cell?.GetFirstChild<DocumentFormat.OpenXml.Drawing.TextBody>()?.GetFirstChild<Paragraph>();
                    var run = para?.GetFirstChild<Run>();
                    var paragraphMarkRunProperties = para?.GetFirstChild<EndParagraphRunProperties>();
                    if (run != null && run.RunProperties.FontSize != null && run.RunProperties.FontSize.Value != fontSize)
                    {
                        return false;
                    }

                    if (paragraphMarkRunProperties != null && paragraphMarkRunProperties.FontSize != null && paragraphMarkRunProperties.FontSize.Value != fontSize)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // Table frames are checked first, in the same priority as in ChangeFontSizeOfShape.
        var tableShape = GetTable(shapeName);
        var shape = GetShapeByName(shapeName, false);

        if (tableShape != null)
            return CompareTableFontSize(tableShape);

        return shape == null || CompareFontSize(shape);
    }

    /// <summary>
    /// Works for shapes, pictures and graphic frames alike, because ChangeElementZOrder uses the
    /// element lookup rather than the shape lookup.
    /// </summary>
    public void BringToFront(string shapeName)
    {
        ChangeElementZOrder(shapeName, ShapeZOrder.BringToFront);
    }

    public void SendToBack(string shapeName)
    {
        ChangeElementZOrder(shapeName, ShapeZOrder.SendToBack);
    }

    /// <summary>
    /// Returns the position among the shape tree's direct children, including its leading group
    /// property elements, so the backmost drawable usually reports 2 rather than 0. -1 means no
    /// direct child has the name. Names are compared with ordinal, case-sensitive Equals.
    /// </summary>
    public int GetElementZIndex(string elementName)
    {
        var commonSlideData = _slide.Descendants<CommonSlideData>().FirstOrDefault();
        if (commonSlideData == null)
        {
            throw new PptOpenXmlException(Presentations.Properties.UiPath_Presentations.OpenXml_MalformedPresentation);
        }

        var shapeTree = commonSlideData?.Descendants<ShapeTree>().FirstOrDefault();
        // Only direct shapes, graphic frames and pictures are compared, so elements inside groups
        // and the groups themselves are never found here.
        for (var i = 0; i < shapeTree.Count(); i++)
        {
            if (shapeTree.ElementAt(i) is Shape shape && shape.NonVisualShapeProperties.NonVisualDrawingProperties.Name.Value.Equals(elementName))
            {
                return i;
            }

            if (shapeTree.ElementAt(i) is GraphicFrame frame &&
                frame.NonVisualGraphicFrameProperties.NonVisualDrawingProperties.Name.Value.Equals(elementName))
            {
                return i;
            }

            if (shapeTree.ElementAt(i) is Picture picture &&
                picture.NonVisualPictureProperties.NonVisualDrawingProperties.Name.Value.Equals(elementName))
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// Renames the first shape, graphic frame or picture with the old name, searching the whole
    /// slide including groups. An unknown name throws, and later elements sharing the name keep it.
    /// </summary>
    public void ChangeElementName(string elementName, string newElementName)
    {
        void ActionOnShape(OpenXmlElement element)
        {
            if (element is Shape shape)
            {
                shape.NonVisualShapeProperties.NonVisualDrawingProperties.Name.Value = newElementName;
            }
            if (element is GraphicFrame frame)
            {
                frame.NonVisualGraphicFrameProperties.NonVisualDrawingProperties.Name.Value = newElementName;
            }
            if (element is Picture picture)
            {
                picture.NonVisualPictureProperties.NonVisualDrawingProperties.Name.Value = newElementName;
            }
        }

        DoActionForElement(elementName, ActionOnShape);
    }

    /// <summary>
    /// Any exception from the lookup, not only the not-found error, is reported as false.
    /// </summary>
    public bool ElementExists(string elementName)
    {
        try
        {
            GetElementByName(elementName);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The element is detached and then either appended at the end of the shape tree (drawn last, on
    /// top) or inserted right after the tree's group properties (drawn first, at the back). The
    /// reference element is captured before the removal.
    /// </summary>
    private void ChangeElementZOrder(string elementName, ShapeZOrder zOrder)
    {
        var commonSlideData = _slide.Descendants<CommonSlideData>().FirstOrDefault();
        if (commonSlideData == null)
        {
            throw new PptOpenXmlException(Presentations.Properties.UiPath_Presentations.OpenXml_MalformedPresentation);
        }

        var shapeTree = commonSlideData?.Descendants<ShapeTree>().FirstOrDefault();
        // The element may be anywhere on the slide, and a miss throws before the tree is changed.
        var itemToMove = GetElementByName(elementName);
        var referenceElement = shapeTree?.GetFirstChild<DocumentFormat.OpenXml.Presentation.GroupShapeProperties>();

        if (shapeTree != null)
        {
            shapeTree.RemoveChild(itemToMove);

            if (zOrder == ShapeZOrder.SendToBack)
            {
                shapeTree.InsertAfter(itemToMove, referenceElement);
            }
            else
            {
                shapeTree.AppendChild(itemToMove);
            }
        }
    }

    /// <summary>
    /// Matches shapes, pictures and graphic frames anywhere on the slide. With throws=false a miss
    /// yields null.
    /// </summary>
    private OpenXmlElement GetElementByName(string elementName, bool throws = true)
    {
        return GetValueFromElement(elementName, e => e, throws);
    }

    /// <summary>
    /// Visits every descendant of the slide in document order and acts on the first named shape,
    /// picture or graphic frame. Later duplicates are untouched, and a miss throws the not-found
    /// error.
    /// </summary>
    private void DoActionForElement(string elementName, Action<OpenXmlElement> elementAction)
    {
        foreach (var currentElement in _slide.Descendants<OpenXmlElement>())
        {
            if (ElementHasName(currentElement, elementName))
            {
                elementAction(currentElement);
                return;
            }
        }

        throw new PptOpenXmlException(string.Format(Presentations.Properties.UiPath_Presentations.PptSlide_Error_ShapeNotFound, elementName, SlidePosition, _presentationPath));
    }

    /// <summary>
    /// Uses the same search and returns the function's value, or default(T) on a miss when throws
    /// is false.
    /// </summary>
    private T GetValueFromElement<T>(string elementName, Func<OpenXmlElement, T> elementFunc, bool throws = true)
    {
        foreach (var currentElement in _slide.Descendants<OpenXmlElement>())
        {
            if (ElementHasName(currentElement, elementName))
                return elementFunc(currentElement);
        }

        if (throws)
            throw new PptOpenXmlException(string.Format(Presentations.Properties.UiPath_Presentations.PptSlide_Error_ShapeNotFound, elementName, SlidePosition, _presentationPath));

        return default(T);
    }

    /// <summary>
    /// Each of the three element kinds keeps its name in a different non-visual properties element.
    /// Any other element, such as a group shape or connector, never matches, and comparison is
    /// case-sensitive.
    /// </summary>
    private bool ElementHasName(OpenXmlElement element, string elementName)
    {
        if (element is GraphicFrame graphicFrame)
        {
            var frameName = graphicFrame.NonVisualGraphicFrameProperties?.NonVisualDrawingProperties?.Name?.ToString();
            return frameName != null && string.Equals(frameName, elementName, StringComparison.InvariantCulture);
        }

        if (element is Shape shape)
        {
            var shapeName = shape.NonVisualShapeProperties?.NonVisualDrawingProperties?.Name?.ToString();
            return shapeName != null && string.Equals(shapeName, elementName, StringComparison.InvariantCulture);
        }

        if (element is Picture picture)
        {
            var pictureName = picture.NonVisualPictureProperties?.NonVisualDrawingProperties?.Name?.ToString();
            return pictureName != null && string.Equals(pictureName, elementName, StringComparison.InvariantCulture);
        }

        return false;
    }

    public DataTable GetDataTableFromSlide(string tableName)
    {
        // Looks the table up by frame name and converts it through the table wrapper.
        return GetTable(tableName).GetDataTable();
    }

    /// <summary>
    /// NewTable always builds a fresh table in place of the shape. The other two modes edit an
    /// existing table of that name and fall back to a new table when none exists. Any other mode
    /// value changes nothing, and the slide is saved in every case.
    /// </summary>
    public void ReplaceShapeWithDataTable(string shapeName, DataTable dataTable, bool excludeHeaders, TableAppendMode appendMode, int startRow, int startColumn)
    {
        switch (appendMode)
        {
            case TableAppendMode.NewTable:
                ReplaceShapeWithNewTable(shapeName, dataTable, excludeHeaders);
                break;
            case TableAppendMode.AppendToTable:
                AppendToExistingTable(shapeName, dataTable, excludeHeaders);
                break;
            case TableAppendMode.OverwriteExistingData:
                OverwriteTableRange(shapeName, dataTable, startRow, startColumn, excludeHeaders);
                break;
        }

        _slide.Save();
    }


    private void OverwriteTableRange(string tableName, DataTable dataTable, int rowOffset, int columnOffset, bool excludeHeaders)
    {
        var table = GetTable(tableName);

        // rowOffset and columnOffset go to the table wrapper unchanged; when the fallback builds a
        // new table they are not used.
        if (table != null)
            table.WriteDataTableToOffset(dataTable, rowOffset, columnOffset, excludeHeaders);
        else
            ReplaceShapeWithNewTable(tableName, dataTable, excludeHeaders);
    }


    private void AppendToExistingTable(string tableName, DataTable dataTable, bool excludeHeaders)
    {
        var shape = GetTable(tableName);

        // Rows are appended by the table wrapper; without a table of that name a new table is
        // built instead.
        if (shape != null)
            shape.AppendDataTable(dataTable, excludeHeaders);
        else
            ReplaceShapeWithNewTable(tableName, dataTable, excludeHeaders);
    }

    /// <summary>
    /// Builds a graphic frame holding a table made from the DataTable and names it shapeName, so
    /// GetTable finds it afterwards. The shape lookup does not throw, so an unknown name still
    /// yields a table at the constant fallback position. Only a p:sp of that name is removed; a
    /// graphic frame or picture with that name stays in place.
    /// </summary>
    private void ReplaceShapeWithNewTable(string shapeName, DataTable dataTable, bool excludeHeaders)
    {
        var existingShape = GetShapeByName(shapeName, false);
        var shapeTree = _slide.GetFirstChild<CommonSlideData>().GetFirstChild<ShapeTree>();

        var generatedTable = new GraphicFrame();

        generatedTable.NonVisualGraphicFrameProperties = new NonVisualGraphicFrameProperties();
        // The frame Id is fixed at 4, and a creationId extension is attached as an unknown
        // element.
        generatedTable.NonVisualGraphicFrameProperties.Append(
            new NonVisualDrawingProperties()
            {
                Name = shapeName,
                Id = 4,
                NonVisualDrawingPropertiesExtensionList = new NonVisualDrawingPropertiesExtensionList(
                    new NonVisualDrawingPropertiesExtension(
                        OpenXmlUnknownElements.Create(
                            "<a16:creationId xmlns:a16=\"http://schemas.microsoft.com/office/drawing/2014/main\" id=\"{88DBA35C-90AE-4009-8AD8-E1A4AFA2B628}\" />"))
                    {
                        Uri = "{FF2B5EF4-FFF2-40B4-BE49-F238E27FC236}",
                    }),
            });

        var nonVisualGraphicFrameDrawingProperties = new NonVisualGraphicFrameDrawingProperties();
        // Grouping is locked on the new frame.
        nonVisualGraphicFrameDrawingProperties.Append(new GraphicFrameLocks { NoGrouping = true });
        generatedTable.NonVisualGraphicFrameProperties.Append(nonVisualGraphicFrameDrawingProperties);
        generatedTable.NonVisualGraphicFrameProperties.Append(new ApplicationNonVisualDrawingProperties());

        var existingPlaceholderShape = existingShape?.Descendants<PlaceholderShape>().FirstOrDefault();
        existingPlaceholderShape = existingPlaceholderShape ?? null;

        Transform2D defaultPlaceholderSizeAndPosition = null;
        if (existingPlaceholderShape is not null)
        {
            var existingPlaceholderShapeIndex = existingPlaceholderShape.Index?.Value ?? 0;

            defaultPlaceholderSizeAndPosition = PlaceholderDefaults.GetDefaultPlaceholderSizeAndPosition(
                                                    existingPlaceholderShape.Type ?? PlaceholderValues.Body,
                                                    existingPlaceholderShape.Size ?? PlaceholderSizeValues.Full,
                                                    existingPlaceholderShapeIndex);
        }

        // Unlike the media path there are no caller-supplied coordinates. Size and position come
        // from the old shape, then its placeholder default, then the constants, all in EMUs; with
        // no shape of that name only the constants apply.
        var width = existingShape?.ShapeProperties.Transform2D?.Extents?.Cx?.Value
            ?? defaultPlaceholderSizeAndPosition?.Extents?.Cx?.Value
            ?? 8128000L;
        var height = existingShape?.ShapeProperties.Transform2D?.Extents?.Cy?.Value
            ?? defaultPlaceholderSizeAndPosition?.Extents?.Cy?.Value
            ?? 1112520L;
        var left = existingShape?.ShapeProperties.Transform2D?.Offset?.X
            ?? defaultPlaceholderSizeAndPosition?.Offset?.X?.Value
            ?? 2032000L;
        var top = existingShape?.ShapeProperties.Transform2D?.Offset?.Y
            ?? defaultPlaceholderSizeAndPosition?.Offset?.Y?.Value
            ?? 1112520L;

        // A graphic frame is placed by its own p:xfrm element (Transform) rather than a
        // shape-properties transform, with the same offset-then-extents order.
        var transform = new Transform();
        var offset = new Offset()
        {
            X = left,
            Y = top
        };
        var extent = new Extents()
        {
            Cx = width,
            Cy = height,
        };

        transform.Append(offset);
        transform.Append(extent);
        generatedTable.Append(transform);

        var graphic = new Graphic();
        // The graphic data URI declares its content to be a DrawingML table, which is what the
        // table lookup later reads.
        var graphicData = new GraphicData
        {
            Uri = "http://schemas.openxmlformats.org/drawingml/2006/table"
        };

        // The frame width in EMUs is passed to the table builder along with the data and the
        // header flag.
        var table = PptOpenXmlTable.CreateTableFromDataTable(dataTable, excludeHeaders, width);

        graphicData.Append(table.InnerTable);

        graphic.Append(graphicData);

        generatedTable.Append(graphic);

        // Appended at the end of the tree, in front of other shapes, before the old shape is
        // removed.
        shapeTree.Append(generatedTable);
        existingShape?.Remove();
    }

    /// <summary>
    /// Returns a wrapper around the first graphic frame under the shape tree, in document order and
    /// including frames inside groups, whose name matches exactly and which contains a table. A
    /// same-named frame without a table is skipped. Null means no such frame, while a slide without
    /// common slide data throws.
    /// </summary>
    internal PptOpenXmlTable GetTable(string tableName)
    {
        var commonSlideData = _slide.Descendants<CommonSlideData>().FirstOrDefault();
        if (commonSlideData == null)
        {
            throw new PptOpenXmlException(Presentations.Properties.UiPath_Presentations.OpenXml_MalformedPresentation);
        }

        var shapeTree = commonSlideData?.Descendants<ShapeTree>().FirstOrDefault();

        if (shapeTree != null)
        {
            for (var i = 0; i < shapeTree.Descendants<GraphicFrame>().Count(); i++)
            {
                var frame = shapeTree.Descendants<GraphicFrame>().ElementAt(i);

                if (frame.NonVisualGraphicFrameProperties.NonVisualDrawingProperties.Name
                    .Value.Equals(tableName))
                {
                    // The table is reached through the frame's graphic and graphic data, and any
                    // missing level yields null so the search moves on.
                    var table = frame.Descendants<Graphic>().FirstOrDefault()?.Descendants<GraphicData>()
                        .FirstOrDefault()?.Descendants<Table>().FirstOrDefault();
                    if (table != null)
                        return new PptOpenXmlTable(table);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Only SendToBack is tested explicitly in ChangeElementZOrder, so any other value behaves like
    /// BringToFront.
    /// </summary>
    private enum ShapeZOrder
    {
        BringToFront = 0,
        SendToBack = 1,
    }
}
