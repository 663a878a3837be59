using System;
using System.Runtime.InteropServices;
using UiPath.Presentations;
using UiPath.Presentations.Extensions;
using UiPath.Shared.Desktop;
using UiPath.Shared.Text;
using Xunit;

namespace Enterprise.Tests.P300
{
    /// <summary>
    /// The rules under the application jobs: retries while the application is busy, COM errors turned into the
    /// library's messages, sensitivity labels, paths and save formats.
    /// </summary>
    public class SharedHelpersTests
    {
        private const int ApplicationBusy = unchecked((int)0x800AC472);

        [Fact]
        public void ExecuteInReadyState_RetriesWhileBusy_AndRethrowsOtherErrors()
        {
            var calls = 0;
            ExecuteInReadyStateHelper.ExecuteInReadyState(() => true, () =>
            {
                if (++calls < 3)
                    throw new COMException("busy", ApplicationBusy);
            }, codes => new PowerPointException(codes), timeoutMilliseconds: 5000);
            Assert.Equal(3, calls);

            var other = new COMException("gone", unchecked((int)0x800706BA));
            var thrown = Assert.Throws<COMException>(() => ExecuteInReadyStateHelper.ExecuteInReadyState(
                () => true, () => throw other, codes => new PowerPointException(codes), timeoutMilliseconds: 5000));
            Assert.Same(other, thrown);
        }

        [Fact]
        public void ExecuteInReadyState_OnTimeout_ReportsTheDistinctCodes()
        {
            var timeout = Assert.Throws<PowerPointException>(() => ExecuteInReadyStateHelper.ExecuteInReadyState(
                () => true, () => throw new COMException("busy", ApplicationBusy), codes => new PowerPointException(codes ?? "none"),
                timeoutMilliseconds: 300, retryForAllErrors: true));
            Assert.Equal("0x800AC472", timeout.Message);

            var notReady = Assert.Throws<PowerPointException>(() => ExecuteInReadyStateHelper.ExecuteInReadyState(
                () => false, () => { }, codes => new PowerPointException(codes ?? "none"), timeoutMilliseconds: 200));
            Assert.Equal("none", notReady.Message);
        }

        [Fact]
        public void PowerPointContext_MapsKnownCodesToItsMessages()
        {
            var rejected = new COMException("rejected", unchecked((int)0x80010001));
            var error = Assert.Throws<PowerPointException>(() =>
                PowerPointContextHelper.Execute(() => throw rejected, PowerPointContext.PresentationApplicationInitialize));
            Assert.Equal("Call was rejected by callee (HRESULT).", error.Message);
            Assert.Same(rejected, error.InnerException);

            Assert.Equal("Shape with name Chart 3 is not found in this slide.",
                new COMException("x", unchecked((int)0x80070057)).GetMessage(PowerPointContext.Slide, "Chart 3", 2));
            Assert.Equal("other", new COMException("other", unchecked((int)0x80004005)).GetMessage(PowerPointContext.Slide, "Chart 3", 2));
            Assert.Equal(7, PowerPointContextHelper.Execute(() => 7, PowerPointContext.RunMacro));
        }

        [Fact]
        public void SensitivityLabel_AddGetAndClear_GoThroughTheDocumentsLabel()
        {
            var document = new LabelledDocument();
            SensitivityLabelUtils.ProcessSensitivityLabelOperation(new SensitivityLabelOperationData
            {
                Target = document, Operation = (SensitivityLabelOperation)PptLabelOperation.Update, LabelId = "label-1",
            });
            Assert.Equal("label-1", document.SensitivityLabel.Current.LabelId);
            Assert.Equal("Label changed by automation", document.SensitivityLabel.Current.Justification);
            Assert.Equal(1, Convert.ToInt32(document.SensitivityLabel.Current.AssignmentMethod));

            var get = new SensitivityLabelOperationData { Target = document, Operation = SensitivityLabelOperation.Get };
            SensitivityLabelUtils.ProcessSensitivityLabelOperation(get);
            Assert.Equal("label-1", get.LabelId);

            SensitivityLabelUtils.ProcessSensitivityLabelOperation(new SensitivityLabelOperationData
            {
                Target = document, Operation = (SensitivityLabelOperation)PptLabelOperation.Clear, Justification = "cleanup",
            });
            Assert.Equal(string.Empty, document.SensitivityLabel.Current.LabelId);
            Assert.Equal("cleanup", document.SensitivityLabel.Current.Justification);
        }

        [Fact]
        public void SensitivityLabel_FailureIsWrapped()
        {
            var failing = new SensitivityLabelOperationData
            {
                Target = new object(), Operation = SensitivityLabelOperation.Get,
                ExceptionWrapper = ex => new PowerPointException("label failed", ex),
            };
            var error = Assert.Throws<PowerPointException>(() => SensitivityLabelUtils.ProcessSensitivityLabelOperation(failing));
            Assert.Equal("label failed", error.Message);
        }

        [Fact]
        public void GetUsablePath_CompletesLocalPaths_AndCleansSharingLinks()
        {
            Assert.Equal(System.IO.Path.GetFullPath("deck") + ".pptx", "deck".GetUsablePath());
            Assert.Equal(System.IO.Path.GetFullPath("deck.pptm"), "deck.pptm".GetUsablePath());
            Assert.Equal("https://contoso.sharepoint.com/sites/team/Shared Documents/Deck.pptx",
                "https://contoso.sharepoint.com/:p:/r/sites/team/Shared%20Documents/Deck.pptx?d=w1&csf=1&web=1".GetUsablePath());

            var error = Assert.Throws<PowerPointException>(() => "https://contoso.sharepoint.com/sites/team/Doc.aspx?sourcedoc=1".GetUsablePath());
            Assert.Contains("Doc.aspx", error.Message);
            Assert.IsType<ArgumentException>(error.InnerException);
        }

        [Fact]
        public void SaveAsTypes_HaveTheirExtensionAndFormat()
        {
            Assert.Equal("pptm", PresentationSaveAsType.MacroEnabledPresentation.GetExtension());
            Assert.Equal(Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsPresentation, PresentationSaveAsType.OldPresentation.GetPpSaveAsFileType());
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => PresentationSaveAsType.Automatic.GetExtension());
        }

        [Fact]
        public void GlobalVariablesExpression_GivesTheVariableName()
        {
            Assert.True(GlobalVariablesExpressionParser.Parse("CStr(globalvariables.Deck)", out var name));
            Assert.Equal("Deck", name);
            Assert.False(GlobalVariablesExpressionParser.Parse("Deck", out name));
            Assert.Null(name);
        }

        public class LabelInfo
        {
            public string LabelId { get; set; }
            public object AssignmentMethod { get; set; }
            public string Justification { get; set; }
        }

        public class SensitivityLabel
        {
            public LabelInfo Current { get; private set; } = new LabelInfo();
            public LabelInfo CreateLabelInfo() => new LabelInfo();
            public LabelInfo GetLabel() => Current;
            public void SetLabel(LabelInfo labelInfo, object context) => Current = labelInfo;
        }

        public class LabelledDocument
        {
            public SensitivityLabel SensitivityLabel { get; } = new SensitivityLabel();
        }
    }
}
