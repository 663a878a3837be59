/*
 * Describes the qTest connector to the hub's plugin system: its connector type, display name,
 * description, icon, the sync capabilities switched on by default, and the configuration form
 * users fill in. GetFormFields builds the form fields keyed by each field's own name, and
 * GetDefaultConfiguration hands those fields to the host sorted by display order. The defaults for
 * the defect type, requirement type and choice lists come from QtestConnectorConstants, so the
 * form and the validator share the same "None" defect type and empty requirement list.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Properties;

namespace UiPath.TestManagementHub.Qtest.Connector
{
    /// <summary>
    /// Plugin for qTest Manager connector
    /// </summary>
    [Deprecated]
    public class QtestConnector : ConnectorPlugin
    {
#pragma warning disable CS1591
        public override ConnectorType ConnectorType => ConnectorType.Qtest;

        public override string Name => QtestConnectorConstants.ConnectorType;

        public override string Description => "This is a qTest connector for integrating qTest.";

        public override string Image => QtestConnectorConstants.PngIcon;

        /// <summary>
        /// Each call builds a new dictionary, so callers cannot change a shared copy. The defect
        /// type defaults to the Id -1 "None" object, requirement types default to an empty list,
        /// and the manage-in-qTest field offers the YesNoChoice names with No preselected.
        /// </summary>
        public static IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>()
        {
            [QtestConnectorConstants.ServerUrl] = new FormFieldDto(QtestConnectorConstants.ServerUrl, Resources.ConfigFormServerUrl, true, true, true, true, string.Empty)
            .SetDisplayOrder(1),
            [QtestConnectorConstants.ProjectId] = new FormFieldDto(QtestConnectorConstants.ProjectId, Resources.ConfigFormProjectId, false, true, true, true, string.Empty, valueType: FormFieldValueType.Number)
            .SetDisplayOrder(2),
            [QtestConnectorConstants.Username] = new FormFieldDto(QtestConnectorConstants.Username, Resources.ConfigFormUsername, false, true, true, true, string.Empty)
            .SetDisplayOrder(3),
            [QtestConnectorConstants.Password] = new FormFieldDto(QtestConnectorConstants.Password, Resources.ConfigFormPassword, false, true, true, true, string.Empty, FormFieldValueType.Password)
            .SetDisplayOrder(4),
            [QtestConnectorConstants.DefectType] = new FormFieldDto(QtestConnectorConstants.DefectType, Resources.ConfigFromDefectType, false, true, true, false, QtestConnectorConstants.DefectTypeNoneObject, FormFieldValueType.QtestType, QtestConnectorConstants.DefectTypes)
            .SetDisplayOrder(5),
            [QtestConnectorConstants.RequirementType] = new FormFieldDto(QtestConnectorConstants.RequirementType, Resources.ConfigFormRequirementTypes, false, true, true, false, QtestConnectorConstants.RequirementTypesNone, FormFieldValueType.String, QtestConnectorConstants.RequirementTypes)
            .SetDisplayOrder(6),
            [QtestConnectorConstants.ManageTestCasesInQtest] = new FormFieldDto(QtestConnectorConstants.ManageTestCasesInQtest, Resources.ConfigFormManageTestCasesInQtest, false, true, true, true, YesNoChoice.No, FormFieldValueType.QtestType, System.Enum.GetNames(typeof(YesNoChoice)))
            .SetDisplayOrder(7),
        };

        /// <summary>
        /// New connectors start with requirement, defect, execution and test case syncing all
        /// enabled.
        /// </summary>
        public override Capabilities GetDefaultCapabilities() => new Capabilities
        {
            SyncRequirements = true,
            SyncDefects = true,
            SyncExecutions = true,
            SyncTestCases = true
        };

        /// <summary>
        /// Sorting by DisplayOrder puts ServerUrl (1) first and ManageTestCasesInQtest (7) last,
        /// whatever order the dictionary enumerates in.
        /// </summary>
        public override IEnumerable<FormFieldDto> GetDefaultConfiguration() => GetFormFields().Values.OrderBy(f => f.DisplayOrder);
#pragma warning restore CS1591
    }
}
