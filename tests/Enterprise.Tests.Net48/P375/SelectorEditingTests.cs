using System;
using System.Drawing;
using System.IO;
using System.Linq;
using UiPath.Core.Activities.Design;
using Xunit;

namespace Enterprise.Tests.P375
{
    /// <summary>
    /// The core activities' designers run in the workflow designer (WPF and the workflow runtime don't run here:
    /// their views, metadata registration and template factories are followed through the code); the selector
    /// editing model and the informative screenshots are plain logic.
    /// </summary>
    public class SelectorEditingTests
    {
        const string Notepad = "<wnd app='notepad.exe' title='Untitled' /><ctrl name='Text' role='editable text' />";

        [Fact]
        public void Editing_a_value_renames_it_in_every_tag_and_in_the_selector_text()
        {
            var model = new EditingModel(Notepad);
            var changes = 0;
            model.OnSelectorChanged += (em, info) => changes++;

            Assert.Contains(model.GetAttributes(), a => a.Value == "Untitled" && a.IsSelected);

            model.ChangeValues("Untitled", "Notes.txt - Notepad");

            Assert.Contains("Notes.txt - Notepad", model.SelectorString);
            Assert.DoesNotContain("Untitled", model.SelectorString);
            Assert.DoesNotContain(model.GetAttributes(), a => a.Value == "Untitled");
            Assert.Equal(1, changes);
        }

        [Fact]
        public void Renaming_a_value_to_an_existing_one_merges_the_two_and_reports_the_removed_value()
        {
            var model = new EditingModel("<wnd app='notepad.exe' title='Text' /><ctrl name='Body' />");
            string removed = null;
            model.OnAttributeRemoved += (em, name) => removed = name;

            model.ChangeValues("Body", "Text");

            Assert.Equal("Body", removed);
            Assert.Single(model.GetAttributes(), a => a.Value == "Text");
            // Unknown, null and unchanged values leave the model as it is.
            model.ChangeValues("Missing", "X");
            model.ChangeValues(null, "X");
            model.ChangeValues("Text", "Text");
            Assert.Equal("Body", removed);
        }

        [Fact]
        public void A_value_turned_off_is_omitted_from_the_selector_text_and_shown_unselected()
        {
            var model = new EditingModel(Notepad);

            model.ChangeActive("Text", false);

            // An inactive attribute is kept only as an omitted one.
            Assert.Contains("omit:name='Text'", model.SelectorString);
            Assert.Contains(model.GetAttributes(), a => a.Value == "Text" && !a.IsSelected);
            // The role is never offered as a value.
            Assert.DoesNotContain(model.GetAttributes(), a => a.Value == "editable text");
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => model.ChangeActive("absent", true));
        }

        [Fact]
        public void Validating_without_a_live_element_reports_that_there_is_none()
        {
            var model = new EditingModel(Notepad);

            Assert.False(model.IsAttachedToLive);
            Assert.Equal(EditingModel.ValidationStatus.InvalidLiveElement, model.ValidateLiveElement());
        }

        [Fact]
        public void An_informative_screenshot_stored_by_hash_is_read_back_from_the_screenshots_folder()
        {
            Assert.True(InformativeImageHelper.IsImageHash("0123456789abcdef0123456789abcdef"));
            Assert.False(InformativeImageHelper.IsImageHash("iVBORw0KGgo="));
            // A value that is no hash is the image itself.
            Assert.Equal("iVBORw0KGgo=", InformativeImageHelper.GetInformativeScreenshot("iVBORw0KGgo="));

            var folder = InformativeImageHelper.ImagesFolder();
            Assert.Equal(".screenshots", Path.GetFileName(folder));
            var createdFolder = !Directory.Exists(folder);
            using (var bitmap = new Bitmap(4, 3))
            using (var image = new UiPath.Core.Image(bitmap, 0))
            {
                var hash = image.Hash;
                Assert.Null(InformativeImageHelper.GetInformativeScreenshot(hash));
                try
                {
                    image.SaveFileByHashName(folder);
                    var base64 = InformativeImageHelper.GetInformativeScreenshot(hash);
                    using (var read = new UiPath.Core.Image(base64))
                    {
                        Assert.Equal(new Size(4, 3), read.Bitmap.Size);
                    }
                }
                finally
                {
                    File.Delete(Path.Combine(folder, hash + ".png"));
                    if (createdFolder && !Directory.EnumerateFileSystemEntries(folder).Any())
                    {
                        Directory.Delete(folder);
                    }
                }
            }
        }
    }
}
