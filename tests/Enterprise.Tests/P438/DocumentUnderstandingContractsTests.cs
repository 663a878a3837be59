using System;
using UiPath.DocumentUnderstanding.Contracts;
using Xunit;

namespace Enterprise.Tests.P438
{
    public class DocumentUnderstandingContractsTests
    {
        [Fact]
        public void Validation_data_reads_back_from_its_stored_text()
        {
            var data = new DocumentValidationData
            {
                BucketName = "du-bucket",
                DocumentPath = "docs/invoice.zip",
                AutomaticExtractionResultsPath = "docs/input_results.zip",
                ShowOnlyRelevantPageRange = true,
                DocumentRejectionDetails = new DocumentRejectionDetails { Reason = "Unreadable" },
                Version = DocumentValidationDataVersion.Version1Dot3
            };

            var copy = DocumentValidationData.Deserialize(data.Serialize());

            Assert.Equal(("du-bucket", "docs/invoice.zip", "docs/input_results.zip", true, "Unreadable", "1.3"),
                (copy.BucketName, copy.DocumentPath, copy.AutomaticExtractionResultsPath, copy.ShowOnlyRelevantPageRange,
                    copy.DocumentRejectionDetails.Reason, copy.Version));
        }

        [Fact]
        public void Classification_data_reads_back_from_its_stored_text()
        {
            var data = new DocumentClassificationData
            {
                BucketName = "du-bucket",
                ValidatedClassificationResultsPath = "docs/output_classification.zip",
                Version = DocumentClassificationDataVersion.Version1Dot1
            };

            var copy = DocumentClassificationData.Deserialize(data.Serialize());

            Assert.Equal(("du-bucket", "docs/output_classification.zip", "1.1"),
                (copy.BucketName, copy.ValidatedClassificationResultsPath, copy.Version));
        }

        [Fact]
        public void A_submit_result_is_either_a_failure_with_its_reason_or_a_success_with_its_value()
        {
            var failed = SubmitOperationResult<string>.Fail("Task already completed");
            var succeeded = SubmitOperationResult<string>.Success("results");

            Assert.Equal((false, null, "Task already completed"), (failed.IsSuccessful, failed.SubmitResult, failed.ErrorMessage));
            Assert.Equal((true, "results", ""), (succeeded.IsSuccessful, succeeded.SubmitResult, succeeded.ErrorMessage));
            Assert.Throws<ArgumentException>(() => SubmitOperationResult<string>.Fail(""));
            Assert.Throws<ArgumentNullException>(() => SubmitOperationResult<string>.Success(null));
        }
    }
}
