using System.Drawing;
using System.Linq;
using UiPath.Core.Activities.Anchor2;
using UiPath.MobileAutomation;
using UiPath.MobileAutomation.Enums;
using UiPath.Shared.Anchor2;
using UiPath.Shared.Anchor2.Anchor2.Helpers;
using UiPath.Shared.Anchor2.AutoAnchor.Contracts;
using UiPath.Shared.Models;
using Xunit;
using CoreRectangles = UiPath.Core.Activities.Anchor2.Helpers.RectangleExtensions;
using SharedRectangles = UiPath.Shared.Anchor2.RectangleExtensions;

namespace Enterprise.Tests.P131
{
    public class KeyAndGeometryTests
    {
        [Fact]
        public void A_special_key_is_written_as_a_lower_case_key_press_token()
        {
            Assert.Equal("[k(tab)]", SpecialKey.Tab.ToKeyPress());
            Assert.Equal("[k(enter)]", SpecialKey.NumEnter.ToKeyPress());
            Assert.Null(((SpecialKey)9999).GetDescription());
        }

        [Theory]
        [InlineData("type [k(enter)] now", true)]
        [InlineData("[k(nokey)] then [k(ESC)]", true)]
        [InlineData("[k(nokey)]", false)]
        [InlineData("[k(enter", false)]
        [InlineData(null, false)]
        public void Key_press_tokens_are_found_by_key_name(string text, bool expected)
        {
            Assert.Equal(expected, SpecialKeyHelper.IsKeyPressUsed(text));
        }

        [Theory]
        [InlineData("[d(shift)k(tab)u(shift)]", true)]
        [InlineData("say [k(enter)]", true)]
        [InlineData("say [k(enter)] (later)", true)]
        [InlineData("[x(shift)]", false)]
        [InlineData("[d(shift)k(nokey)]", false)]
        [InlineData("[d(shift", false)]
        public void Special_key_groups_need_valid_actions_and_keys(string text, bool expected)
        {
            Assert.Equal(expected, SpecialKeyHelper.IsSpecialKeyUsed(text));
        }

        [Fact]
        public void Both_rectangle_helpers_measure_overlap_against_the_right_area()
        {
            var big = new Rectangle(0, 0, 100, 100);
            var small = new Rectangle(10, 10, 10, 10);
            var half = new Rectangle(5, 0, 10, 10);
            var first = new Rectangle(0, 0, 10, 10);

            Assert.Equal(50.0 / 150.0, SharedRectangles.IntersectionOverUnion(first, half), 6);
            Assert.Equal(50.0 / 150.0, CoreRectangles.IntersectionOverUnion(first, half), 6);
            Assert.True(SharedRectangles.Overlaps(big, small));
            Assert.True(CoreRectangles.Overlaps(big, small));
            Assert.False(SharedRectangles.Overlaps(first, half));
            Assert.False(CoreRectangles.Overlaps(first, half, 0.6));
            Assert.True(SharedRectangles.Contains(big, small, 1.0));
            Assert.False(CoreRectangles.Contains(small, big, 0.5));
            Assert.Equal(new Point(5, 5), CoreRectangles.Center(new Rectangle(0, 0, 11, 11)));
        }

        [Fact]
        public void Boxes_inside_a_better_box_or_enclosing_one_are_dropped()
        {
            var outer = new Box(new Rectangle(0, 0, 100, 100), 0.9);
            var inner = new Box(new Rectangle(10, 10, 10, 10), 0.9);
            var apart = new Box(new Rectangle(200, 200, 10, 10), 0.5);
            var boxes = new[] { inner, apart, outer };

            Assert.Equal(new[] { outer, apart }, boxes.ExcludeSmallerBoxes().ToArray());
            Assert.Equal(new[] { inner, apart }, boxes.ExcludeLargerBoxes().ToArray());
        }

        [Fact]
        public void Areas_are_ranked_by_content_score_before_size()
        {
            var outer = new Area(new Rectangle(0, 0, 100, 100), 0.4);
            var inner = new Area(new Rectangle(10, 10, 10, 10), 0.8);
            var areas = new[] { outer, inner };

            Assert.Equal(new[] { inner, outer }, areas.ExcludeSmallerBoxes().ToArray());
            Assert.Equal(new[] { inner }, areas.ExcludeLargerBoxes().ToArray());
            Assert.Same(areas, areas.AsReadOnlyList());
        }

        [Fact]
        public void Element_types_map_to_anchor_types_and_activities()
        {
            Assert.Equal(AutoAnchorElementType.InputBox, UIElementType.InputBoxPassword.ToAutoAnchorElementType());
            Assert.Equal(AutoAnchorElementType.InputBox, UIElementType.DropDown.ToAutoAnchorElementType());
            Assert.Equal(AutoAnchorElementType.Cell, UIElementType.Cell.ToAutoAnchorElementType());
            Assert.Equal(AutoAnchorElementType.None, UIElementType.None.ToAutoAnchorElementType());
            Assert.Equal(SelectionPurpose.SetSelectedItems, UIElementType.CheckBox.ToActivityType());
            Assert.Equal(SelectionPurpose.SetText, UIElementType.InputBoxPassword.ToActivityType());
            Assert.Equal(SelectionPurpose.Tap, UIElementType.Button.ToActivityType());
        }

        [Fact]
        public void A_region_descriptor_contains_only_regions_wholly_inside_it()
        {
            var element = new MatchDescriptorElement(new RectangleF(0, 0, 10, 10));

            Assert.True(element.Contains(new RectangleF(0, 0, 10, 10)));
            Assert.False(element.Contains(new RectangleF(5, 5, 10, 10)));
        }
    }
}
