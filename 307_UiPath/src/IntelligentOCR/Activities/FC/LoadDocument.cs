/*
 * Abstract base for activities that produce a document either from raw bytes or from a file path.
 * The two inputs sit in separate overload groups, so one of them is bound. It supplies only the
 * arguments and the SetResult step and leaves ExecuteAsync to derived classes. Because it is
 * internal and abstract, it cannot be placed in a workflow by itself.
 */
using System.Activities;
using UiPath.IntelligentOCR.FC;

namespace UiPath.IntelligentOCR.Activities.FC
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.LoadDocumentNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.LoadDocumentDescription))]
    internal abstract class LoadDocument : FCActivity<FCDocument>
    {
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [OverloadGroup("Input Data")]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DataNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.LoadDataDescription))]
        public InArgument<byte[]> Data { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [OverloadGroup("Input Data File")]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.FileNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.LoadFileDescription))]
        public InArgument<string> File { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ResultNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.LoadResultDescription))]
        public OutArgument<FCDocument> Result { get; set; }

        /// <summary>
        /// Stores the document produced by the derived class's ExecuteAsync task in Result.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, FCDocument result)
        {
            Result.Set(context, result);
        }
    }
}
