using System;
using System.Text;
using UiPath.Core.Activities.CustomInputForm;
using Xunit;

namespace Enterprise.Tests.P196
{
    public class CustomInputFormTests
    {
        [Fact]
        public void Arguments_RoundTripThroughTheirJson()
        {
            var arguments = new CustomInputFormArguments("file:///tmp/form%20one.html", startHidden: true) { Width = 640, Height = 480 };

            var json = arguments.ToJson(Encoding.Unicode);
            var read = CustomInputFormArguments.FromJson(json, Encoding.Unicode);

            Assert.Equal("file:///tmp/form%20one.html", read.HtmlPath);
            Assert.Equal(640, read.Width);
            Assert.Equal(480, read.Height);
            Assert.True(read.StartHidden);
        }

        [Fact]
        public void Arguments_AbsentMembersStayZeroAndBlankJsonIsRefused()
        {
            var read = CustomInputFormArguments.FromJson("{\"HtmlPath\":\"C:\\\\form.html\"}");

            Assert.Equal("C:\\form.html", read.HtmlPath);
            Assert.Equal(0, read.Width);
            Assert.False(read.StartHidden);
            Assert.Throws<ArgumentNullException>(() => CustomInputFormArguments.FromJson("  "));
        }

        [Fact]
        public void HtmlInterop_HandsThePageResultAndCancelOnToTheWindow()
        {
            var interop = new HtmlInterop();
            string received = null;
            var canceled = false;
            interop.ResultSet += (sender, result) => received = result;
            interop.Canceled += sender => canceled = true;

            interop.SetResult(null);
            interop.Cancel();

            Assert.Equal(string.Empty, received);
            Assert.Equal(string.Empty, interop.GetResult());
            Assert.True(interop.HasResult);
            Assert.True(canceled);
        }
    }
}
