using System;

namespace UiPath.Shared.Desktop
{
    /// <summary>
    /// The sensitivity-label operations; their values match the activities' label operation enums that are cast to it.
    /// </summary>
    internal enum SensitivityLabelOperation
    {
        None = 0,
        Add = 1,
        Clear = 2,
        Get = 3,
    }

    /// <summary>
    /// How a label is assigned (the Office label-info assignment method values).
    /// </summary>
    internal enum LabelAssignmentMethod
    {
        NONE = -1,
        STANDARD = 0,
        PRIVILEGED = 1,
        AUTO = 2,
    }

    /// <summary>
    /// One label operation on an Office document: the document (Target), what to do, the label and justification;
    /// a Get writes the label id back here. ExceptionWrapper turns a failure into the caller's exception.
    /// </summary>
    internal class SensitivityLabelOperationData
    {
        public dynamic Target { get; set; }
        public SensitivityLabelOperation Operation { get; set; }
        public string LabelId { get; set; }
        public string Justification { get; set; }
        public Func<Exception, Exception> ExceptionWrapper { get; set; }
    }
}
