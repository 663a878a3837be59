/*
 * Sample OCR activity that passes a workflow input through the options dictionary. BeforeExecute
 * stores CustomInput under the key that PerformOCRAsync reads back. PerformOCRAsync builds a
 * text-only result, and OnSuccess writes a summary of it to CustomOutput. The key string must
 * match in both methods.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Contracts.Activities;
using UiPath.OCR.Contracts.DataContracts;

namespace UiPath.OCR.Contracts.Samples;

[DisplayName("Sample OCRAsyncCodeActivity")]
internal class SampleOCRAsyncCodeActivity : OCRAsyncCodeActivity
{
    [Browsable(true)]
    public override InArgument<Image> Image { get; set; }

    public InArgument<string> CustomInput { get; set; }

    public OutArgument<string> CustomOutput { get; set; }

    public override Task<OCRResult> PerformOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct)
    {
        // The dictionary indexer throws if the key is absent, and `as string` yields null for a
        // non-string value, which concatenates as empty text.
        var customInput = options["CustomInput"] as string;
        return Task.FromResult(OCRResultHelper.FromText("Text from SampleOCRAsyncCodeActivity with custom input: " + customInput));
    }

    protected override void OnSuccess(AsyncCodeActivityContext context, OCRResult result)
    {
        // For input "x", the text "Text from SampleOCRAsyncCodeActivity with custom input: x"
        // splits on spaces into 7 words.
        CustomOutput.Set(context, $"Custom output: '{result.Text}' has {result.Words.Length} words.");
    }

    protected override Dictionary<string, object> BeforeExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
    {
        return new Dictionary<string, object>()
        {
            ["CustomInput"] = CustomInput.Get(context),
        };
    }
}
