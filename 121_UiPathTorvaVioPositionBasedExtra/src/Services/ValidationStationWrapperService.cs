/*
 * Runs the validation station in a separate process in template-manager mode. The document model,
 * taxonomy and starting result are serialized and sent to it, and the user's edited result is
 * deserialized and returned, or null when the user gives none. Remote faults are logged through
 * Trace before they reach the caller.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.OutOfProcessUi.Common.Client;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    internal class ValidationStationWrapperService : IValidationStation
    {
        private readonly IDialogService _dialogService;

        public ValidationStationWrapperService(IDialogService dialogService)
        {
            Check.NotNull(dialogService, nameof(dialogService));

            _dialogService = dialogService;
        }

        public ExtractionResult Open(string documentId, string filePath, string rawText, Document dom, DocumentTaxonomy taxonomy, ExtractionResult result, ApplicationTheme theme, IntPtr ownerWindowHandle)
        {
            try
            {
                // The UI instance is created for the current process id and disposed when the call
                // returns or throws.
                using (var ui = OutOfProcessUi.Common.Client.OutOfProcessUi.CreateInstance(Process.GetCurrentProcess().Id, 30000))
                {
                    var resultFromTheUser =
                        ui.OpenValidationStationInTemplateManagerMode(documentId, filePath, rawText, dom.Serialize(),
                            taxonomy.Serialize(), result.Serialize(), theme, ownerWindowHandle);

                    if (resultFromTheUser == null)
                    {
                        return null;
                    }

                    // Only a non-null reply is deserialized back into an ExtractionResult.
                    return ExtractionResult.Deserialize(resultFromTheUser);
                }
            }
            catch (FaultException e)
            {
                // When the remote fault carries detail, its text is traced as an error; the
                // original exception is then rethrown unchanged to the caller.
                MessageFault fault = e.CreateMessageFault();
                if (fault.HasDetail)
                {
                    string detail = fault.GetDetail<System.Xml.Linq.XElement>().Value;
                    Trace.TraceError("Error while opening Validation Station out-of-process: " + detail);
                }
                throw;
            }
        }
    }
}
