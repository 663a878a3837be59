/*
 * Maps a row of TestStepLogs, the recorded outcome of one step within a test case log. A row holds
 * the Result, a comment, error and attachment flags, and copies of the step's order, action type,
 * description, expected result and clipboard text. Unlike the step entity, it is scoped by tenant
 * only and has no project id.
 */
using UiPath.TestManagementHub.Common.Domain;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestStepLogs")]
    public class TestStepLogEntity : BaseGuidEntity, ITenantAware
    {
        [Column("Result")]
        public Result Result
        {
            get;
            set;
        }

        [Column("Comment")]
        public string Comment
        {
            get;
            set;
        }

        [Column("HasError")]
        public bool HasError
        {
            get;
            set;
        }

        [Column("HasAttachment")]
        public bool HasAttachment
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike the step's OrderNo, so a log row may carry no position.
        /// </summary>
        [Column("OrderNo")]
        public int? OrderNo
        {
            get;
            set;
        }

        [Column("ActionType")]
        public string ActionType
        {
            get;
            set;
        }

        [Column("Description")]
        public string Description
        {
            get;
            set;
        }

        [Column("ExpectedResult")]
        public string ExpectedResult
        {
            get;
            set;
        }

        [Column("ClipboardData")]
        public string ClipboardData
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a log row can exist without a link to a step row while still holding its
        /// copied step text.
        /// </summary>
        [Column("TestStepId")]
        public Guid? TestStepId
        {
            get;
            set;
        }

        [Column("TestCaseLogId")]
        public Guid TestCaseLogId
        {
            get;
            set;
        }

        [Column("TenantId")]
        public Guid TenantId
        {
            get;
            set;
        }

        /// <summary>
        /// Declares TestCaseLogId as the foreign key of this navigation, which ties each step log
        /// to exactly one test case log.
        /// </summary>
        [ForeignKey(nameof(TestCaseLogId))]
        public virtual TestCaseLogEntity TestCaseLog
        {
            get;
            set;
        }
    }
}
