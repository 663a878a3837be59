/*
 * Trains keyword vector data for one document type from files and an OCR engine that the user
 * picks, and reports progress to a window. StartTraining checks the inputs, then
 * TrainKeywordVectorWithFiles runs the files one after another through TrainKeywordVector. That
 * method reads each file, digitizes it with DigitizeAsync and merges its scores into the data
 * returned for the previous file. The cancel command and the training share one
 * CancellationTokenSource and the IsTrainingInProgress flag. A running cancel confirmation is kept
 * in _userInteraction, so training waits for the user's answer before it stores a result.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Contracts;
using UiPath.OCR.Contracts.Scrape;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using UiPath.TorvaVio.Digitization;
using UiPath.TorvaVio.OCR;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Behaviors;
using UiPath.TorvaVio.WPF.Controls;
using UiPath.TorvaVio.WPF.Controls.Models;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.ViewModels;
using static UiPath.TorvaVio.Utils.Check;
using Resources = UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier
{
    internal class TrainerViewModel : ViewModelBase, ICancelConfirmation
    {
        private int _progressPercentage;
        private string _progressStatusText;
        private bool _isTrainingInProgress;
        private readonly IDialogService _dialog;
        /// <summary>
        /// Created once per view model and never reset, so after it is cancelled any later
        /// StartTraining only closes the window.
        /// </summary>
        private readonly CancellationTokenSource _cancelToken;
        private readonly Action _closeWindowAction;
        private readonly DocumentTypeViewModel _documentType;

        /// <summary>
        /// Holds the latest cancel-confirmation task; StartTraining awaits it so a result is not
        /// stored while the Yes/No question is still open.
        /// </summary>
        private Task _userInteraction;

        #region Properties
        public ObservableCollection<string> SelectedFiles { get; set; }
        public OcrSelectionResult SelectedOcr { get; set; }
        public System.Windows.Input.ICommand StartTrainingCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        public bool IsTrainingInProgress
        {
            get => _isTrainingInProgress;
            set
            {
                _isTrainingInProgress = value;
                OnPropertyChanged(nameof(IsTrainingInProgress));
            }
        }

        public int ProgressPercentage
        {
            get => _progressPercentage; set
            {
                _progressPercentage = value;
                OnPropertyChanged(nameof(ProgressPercentage));
            }
        }

        public string ProgressStatusText
        {
            get => _progressStatusText;
            set
            {
                _progressStatusText = value;
                OnPropertyChanged(nameof(ProgressStatusText));
            }
        }

        public string DocumentTypeName => _documentType.DocumentDisplayName;

        #endregion

        public event EventHandler OnCancelConfirmed;

        public TrainerViewModel(DocumentTypeViewModel doctypeModel, IDialogService dialog, Action closeWindowAction)
        {
            _dialog = dialog;
            _cancelToken = null;
            _progressStatusText = string.Empty;
            _isTrainingInProgress = false;

            _documentType = doctypeModel;

            _cancelToken = new CancellationTokenSource();
            _closeWindowAction = closeWindowAction;

            StartTrainingCommand = new RelayCommand(() => StartTraining());
            CancelCommand = new RelayCommand(async (obj) =>
            {
                if (obj is DialogContext ctx)
                {
                    // Close the NO dialog
                    ctx.ActionContext.NoAction();
                }

                // we need to let the YN window close before activating and waiting on user input
                await Task.Yield();
                // The task is stored before it is awaited, so a training run that finishes
                // meanwhile can wait on the same confirmation.
                var task = CancelTraining();
                _userInteraction = task;
                await task;
            });
        }


        private async Task CancelTraining()
        {
            // When nothing is running the window closes at once. While training, it closes only if
            // the user confirms; answering No lets training go on and store its result.
            if (IsTrainingInProgress)
            {
                if (await _dialog.ShowYesNoAsync(Resources.IntelligentClassifierWindow_TrainingStatus,
                                    Resources.IntelligentClassifierWindow_TrainingCancelCofirm))
                {
                    IsTrainingInProgress = false;

                    if (!_cancelToken.IsCancellationRequested)
                        _cancelToken.Cancel();

                    CloseTrainerFormDialog();
                }
            }
            else
            {
                CloseTrainerFormDialog();
            }
        }

        private async Task StartTraining()
        {
            // Training needs at least one file and a selected OCR engine whose scrape control
            // reports no errors; otherwise a message is shown and nothing starts.
            if (SelectedFiles == null || SelectedFiles.Count == 0 ||
                SelectedOcr == null || SelectedOcr.ScrapeEngine == null ||
                SelectedOcr.ScrapeEngine.GetScrapeControl().HasErrors)
            {
                _dialog.ShowMessage(Resources.IntelligentClassifierWindow_CannotTrain);
                return;
            }

            // A source cancelled by an earlier run stays cancelled, so a new run only closes the
            // window.
            if (_cancelToken.IsCancellationRequested)
            {
                CloseTrainerFormDialog();
                return;
            }

            ProgressPercentage = 0;
            IsTrainingInProgress = true;

            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the property changes,
                // dialogs and close callback below run there.
                var trainedResult = await TrainKeywordVectorWithFiles(
                                        _documentType.CurrentKeywordVectorData,
                                        _documentType.DocumentTypeId,
                                        SelectedFiles.ToArray(),
                                        SelectedOcr,
                                        _cancelToken.Token
                                    ).ConfigureAwait(true);
                // If the user is being asked whether to cancel, this waits for the answer; a
                // confirmed cancel then makes the next line throw and the result is discarded.
                if (_userInteraction != null)
                {
                    await _userInteraction;
                }

                // let's ensure we were not cancelled before accepting valid results
                _cancelToken.Token.ThrowIfCancellationRequested();
                _documentType.UpdateWithTraining(trainedResult);

                ProgressPercentage = 100;
                await Task.Delay(200).ConfigureAwait(true); // give the opportunity to render progress to 100%
                CloseTrainerFormDialog();
            }
            catch (OperationCanceledException)
            {
                // A cancelled run returns without a message; the finally block still clears the
                // flag.
                return;
            }
            catch (Exception ex)
            {
                // Show message there is something that went wrong during training
                var inner = GetInnermostException(ex);
                // Only the innermost exception's message reaches the user, because wrapping
                // exceptions hide the underlying cause.
                System.Diagnostics.Trace.TraceError("Training failed: {0}", inner);

                _dialog.ShowMessage(
                    string.Format(
                        Resources.IntelligentClassifierWindow_TrainFailed, inner.Message));
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so IsTrainingInProgress is
                // false after every outcome.
                IsTrainingInProgress = false;
            }
        }

        private async Task<AggregateDocumentKeywordVector> TrainKeywordVectorWithFiles(
                                                AggregateDocumentKeywordVector existingData,
                                                string documentTypeId,
                                                string[] filenames,
                                                OcrSelectionResult selectedOcr,
                                                CancellationToken cancellationToken)
        {
            // The one step beyond the files keeps the bar below 100 until StartTraining sets 100
            // after storing the data. With three files the maximum is 4: finishing the first file
            // shows 100/4 = 25, the second file at 70 shows (100 + 70)/4 = 42, and all three done
            // shows 300/4 = 75.
            var maxTotalProgress = filenames.Length + 1;
            var totalProgress = 0;
            var fileProgress = 0;

            Action updateProgressPercentage = () =>
            {
                ProgressPercentage = (totalProgress * 100 + fileProgress) / maxTotalProgress;
            };

            // Progress<int> posts its callback to the context captured when it is created, so the
            // property is updated there even though the awaits inside TrainKeywordVector don't
            // resume on it.
            IProgress<int> fileProgressReporter = new Progress<int>(
                p => {
                    fileProgress = p;
                    updateProgressPercentage();
                });

            // Each file's result becomes the existing data for the next file, so scores build up
            // across all files, starting from the document type's current data.
            var workindDataSet = existingData;
            foreach (var filename in filenames)
            {
                UpdateProgressText(filename);
                workindDataSet = await TrainKeywordVector(workindDataSet,
                                        documentTypeId,
                                        filename,
                                        selectedOcr,
                                        cancellationToken,
                                        fileProgressReporter).ConfigureAwait(true);

                // Resets the file share once a file is done, so the next file starts from zero.
                totalProgress++;
                fileProgress = 0;

                updateProgressPercentage();
            }

            return workindDataSet;
        }

        private async Task<AggregateDocumentKeywordVector> TrainKeywordVector(
                                                            AggregateDocumentKeywordVector existingData,
                                                            string doctypeId,
                                                            string filename,
                                                            OcrSelectionResult selectedOcr,
                                                            CancellationToken cancellationToken,
                                                            IProgress<int> progress)
        {
            // Checked before any work, so a cancel between files stops before the next file is
            // read.
            cancellationToken.ThrowIfCancellationRequested();
            // Each file reports fixed milestones: 0 at the start, 30 after reading, 70 after
            // digitizing and 100 after scoring.
            progress.Report(0);

            var file = await Content.GetContentFromDiskAsync(new OperationContext(doctypeId, cancellationToken),
                                                              filename)
                                    .ConfigureAwait(false);
            progress.Report(30);

            var tokenizedDoc = await DigitizeAsync(file, selectedOcr, cancellationToken);
            progress.Report(70);

            // Merges this document's scores into existingData; the returned data replaces what the
            // caller passes on to the next file.
            var keywordVectorData = await KeywordVectorLearningManager
                    .ComputeScoresForDocumentType(doctypeId, tokenizedDoc, 7, existingData);

            progress.Report(100);

            return keywordVectorData;
        }

        private async Task<TorvaVio.Data.DocumentModel.TokenizedDocument> DigitizeAsync(
                                        Content content,
                                        OcrSelectionResult selectedOcr,
                                        CancellationToken cancellationToken)
        {
            var engine = selectedOcr.ScrapeEngine;
            var fullService = selectedOcr.ForceApplyOCR;

            DocumentDigitizer digitizer = null;

            // Wraps the selected engine so that each page image goes through ScrapeOCRAsync with
            // the MachineLearning usage.
            var extendedEngine = new UiPath.IntelligentOCR.Digitization.ExtendedOcrEngineActivityWrapper(
                    new System.Func<System.Drawing.Image, CancellationToken, Task<UiPath.OCR.Contracts.OcrActivityResult>>(async (image, token) =>
                    {
                        token.ThrowIfCancellationRequested();
                        // Each page is cloned into a bitmap that is disposed when the OCR call
                        // returns, so the engine works on its own copy.
                        using (var bitmap = (System.Drawing.Bitmap) image.Clone())
                        {
                            var result = await engine.ScrapeOCRAsync(bitmap, ScrapeEngineUsages.MachineLearning, token)
                                    .ConfigureAwait(false);
                            // The lambda reads digitizer when a page is processed, which is after
                            // the using statement below has assigned it.
                            digitizer.ProcessNextPage();
                            return result;
                        }
                    }));

            // With 8 processors this gives 7, and with 1 or 2 processors it gives 1.
            var maxDop = Math.Max(1, Environment.ProcessorCount - 1); // Don't use 100% CPU
            using (
                digitizer = new DocumentDigitizer(
                    content, extendedEngine, maxDop, fullService, cancellationToken))
            {
                return await digitizer.DigitizeAsync().ConfigureAwait(false);
            }
        }

        private void UpdateProgressText(string filename)
        {
            // ensure readability by having max X chars as the filename (without having the whole path)
            while (filename.Length > 60)
            {
                var separators = new[] { '\\', '/' };
                // Each pass drops everything up to and including the first slash or backslash, so
                // "C:\data\scans\file.pdf" loses "C:\" first, then "data\", and so on until the
                // rest fits in 60 characters.
                var idx = filename.IndexOfAny(separators);
                if (idx == -1) // dir path has been removed but we still have N > X chars
                {
                    // Keeps the last 60 characters so the end of the name and its extension stay
                    // visible.
                    filename = filename.Substring(filename.Length - 60);
                }
                else
                {
                    // let's check the next substring
                    filename = filename.Substring(idx + 1);
                }
            }

            ProgressStatusText = filename;
        }

        private void CloseTrainerFormDialog()
        {
            _closeWindowAction();
        }

        /// <summary>
        /// Follows InnerException to the end of the chain; an exception with no inner exception is
        /// returned as is.
        /// </summary>
        private Exception GetInnermostException(Exception ex)
        {
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
        }
    }
}
