/*
 * Adds, clears or reads the sensitivity label of a late-bound target object. The request and any
 * result travel in one SensitivityLabelOperationData instance. ProcessSensitivityLabelOperation
 * dispatches on the operation, and a read writes the label id back into that same instance. On
 * failure, the caller's ExceptionWrapper may replace the exception.
 */
using System;
using Microsoft.Win32;

namespace UiPath.Shared.Desktop
{
    internal static class SensitivityLabelUtils
    {
        private static void AddOrUpdateSensitivityLabel(SensitivityLabelOperationData data)
        {
            dynamic sensitivityLabel = data.Target.SensitivityLabel;
            dynamic labelInfo = sensitivityLabel.CreateLabelInfo();
            labelInfo.LabelId = data.LabelId;
            labelInfo.AssignmentMethod = LabelAssignmentMethod.PRIVILEGED;
            // A null or empty justification falls back to a fixed text.
            labelInfo.Justification = string.IsNullOrEmpty(data.Justification) ? "Label changed by automation" : data.Justification;
            sensitivityLabel.SetLabel(labelInfo, labelInfo);
        }

        /// <summary>
        /// Clearing uses the same SetLabel path as adding, but with an empty label id.
        /// </summary>
        private static void ClearSensitivityLabel(SensitivityLabelOperationData data)
        {
            dynamic sensitivityLabel = data.Target.SensitivityLabel;
            dynamic labelInfo = sensitivityLabel.CreateLabelInfo();
            labelInfo.LabelId = String.Empty;
            labelInfo.AssignmentMethod = LabelAssignmentMethod.PRIVILEGED;
            labelInfo.Justification = string.IsNullOrEmpty(data.Justification) ? "Label changed by automation" : data.Justification;
            sensitivityLabel.SetLabel(labelInfo, labelInfo);
        }

        private static void GetSensitivityLabel(SensitivityLabelOperationData data)
        {
            dynamic sensitivityLabel = data.Target.SensitivityLabel;
            dynamic labelInfo = sensitivityLabel.GetLabel();
            // The caller reads the result from data.LabelId after the call returns.
            data.LabelId = (string)labelInfo.LabelId;
        }

        public static void ProcessSensitivityLabelOperation(SensitivityLabelOperationData data)
        {
            try
            {
                // Operation values other than these three do nothing and raise no error.
                switch (data.Operation)
                {
                    case SensitivityLabelOperation.Add:
                        AddOrUpdateSensitivityLabel(data);
                        break;
                    case SensitivityLabelOperation.Clear:
                        ClearSensitivityLabel(data);
                        break;
                    case SensitivityLabelOperation.Get:
                        GetSensitivityLabel(data);
                        break;
                }
            }
            catch (Exception e)
            {
                // If there is no wrapper, or it returns null, the original exception is rethrown.
                var customException = data?.ExceptionWrapper?.Invoke(e);
                if (customException != null)
                {
                    throw customException;
                }
                throw;
            }
        }
    }
}
