/*
 * Describes the SAP connector to the host: its fixed name, type, description and icon, default
 * capabilities with requirement and defect sync turned off, and the settings form a user fills in.
 * The string constants are the form field keys and the two choices of the data source radio field.
 * GetFormFields builds a new keyed dictionary of field definitions on every call.
 * GetDefaultConfiguration reuses it and returns only the values, sorted by display order.
 * GetFormFields is public and static, so a field can be read by key without a connector instance.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Properties;

namespace UiPath.TestManagementHub.Sap.Connector
{
    /// <summary>
    /// Every member returns either a constant or a newly built object, so the class keeps no state
    /// between calls and needs no particular call order.
    /// </summary>
    public class SapConnector : ConnectorPlugin
    {
        /// <summary>
        /// Keys of the form fields built in GetFormFields. Each key is used both as the dictionary
        /// key and as the field's own key, so changing a value here changes both at once.
        /// </summary>
        public const string DataSourceFieldKey = "dataSource";
        /// <summary>
        /// The two values offered by the data source radio field. The connect option is that
        /// field's default, so a new form starts on the SAP instance choice rather than CSV upload.
        /// </summary>
        public const string DataSourceFieldKeyValueConnect = "connectSapInstance";
        public const string DataSourceFieldKeyValueCsv = "uploadFromCSV";
        public const string SapInstanceIpAddressFieldKey = "ipAddress";
        public const string SystemNameFieldKey = "systemName";
        public const string SystemNumberFieldKey = "systemNumber";
        public const string ClientFieldKey = "client";
        public const string UsernameFieldKey = "username";
        public const string PasswordFieldKey = "password";
        public const string PollingIntervalFieldKey = "pollingInterval";
        public const string TimeUnitFieldKey = "timeUnit";
        public const string CsvFileFieldKey = "csvFile";

        /// <summary>
        /// Allowed values for the time unit field. Its default "Hours" is one of them, so together
        /// with the polling interval default of 24, a new form starts at 24 Hours.
        /// </summary>
        private static readonly string[] PollingIntervalUnits = { "Hours", "Minutes", "Seconds" };

        public override string Name => "Sap";
        public override string Description => "This is a SAP connector for integrating SAP.";
        public override ConnectorType ConnectorType => ConnectorType.Sap;

        public override string Image
        {
            get
            {
                // Returns the same inline data URI, holding base64-encoded PNG content, on every
                // call. No file or network access is involved in producing it.
                return
@"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAGAAAABgCAYAAADimHc4AAAAAXNSR0IArs4c6QAAAERlWElmTU0AKgAAAAgAAYdpAAQAAAABAAAAGgAAAAAAA6ABAAMAAAABAAEAAKACAAQAAAABAAAAYKADAAQAAAABAAAAYAAAAACpM19OAAAIqElEQVR4Ae2aaWxc1RXHz30TOxtKiQnZwJ6ZErGkrBJNQaWSEaXhA7QsAsQnIiEa2zgExCIhEWoqIRapDWkSLxKIhJZFQAoSIAQSm8Im0hbaVE0KhNkUnBgSkpaQlHje7f/MeDzP8+59fjN+NmPrXGnm3XvuduZ37nLufUMkQQgIASEgBISAEBACQkAICAEhIASEgBAQAkJACAgBISAEhIAQEAJCQAgIASEgBISAEBACQkAICIGpRkBZf9DKlLbmSUZ1BBTdS73JLlMlxyQUWYQEAuBzL2KACFn7mhoFvhjARyxCQQj4YoAIeY9oKiR8McAIahElqoAvBoiI+XAzVcLnetOGK1cXOUiK3sIevoOU/pI0HcBzDpqYS1otQfos5J9CWodrX6kdqHvEqIKmZiI9z5hH6iv0kzPnDUtnoP4xSP0AerGO4xNqgM+KhANUUlnR26Sd++iiljfoGpUviY3PVfvm0NH/XkykLoUhrgaE2cZySu2jhfGzqUt9Z8xvz1xPrt5kzCP1HPXG2815BmnbnvnkHPkRuXQhdLoWJU42lKpeVCN87ijkQUwdQtEV1Bd/rnrtUOOW1LF0RN2DH32rv75aT32Jm/3yIUnHwDGU/3aP2YBOL3QKb4DKTtpTl2PGroVeicqs0OkxwOc+Rj8HKHWYYvqCmuFzLw8nD+BHLuGoL0yjTT6ZV9A9/xsMkz97RZHFe5Iv0Ax9DtrfVlObY4TPfYYwAN1N3cmPa1KwVKkj+wtELyslPc/ttDHxN0/aHFXqcXNGBFIeHMpZDiMMVNVaBPC5v2ADKPURLYg/PKpiXbqRurS5rS5sxK671tiGozYZ5ZXCBdhzlNpdKY4s3RP/GkZYE7q9iOBzf6Ntwk9gc3SNinWmTqVBYuO0Un96OgC51JbuR/ojeEQvk9PwLG08cR/tzbZj+Vnqa0OpQWqc+YRPbhKwDm0pLnunKdso481bux1Y47/D6N6LPeRdmjltM61t3m8sr2Y+SXRoPfIajfklYYTwuUnzqC115jjbS1HfcxCbp6bl+Ewv5GnMAK1PwOdSeBk9lB/MUXv6EaTv9dVlgdav0LoFABMyaGdzyJLFYq67GLotQ0cXoK+rEP89Hc5vo47UQmM7xb3mfWNeSRgxfG422ADkflPq2/dUajNG/aBPXhJoPRPu4w348XNLohHPmGX5sS1lffF/ob+/jmij2oTWPyRX3WivprLWvHGAz30FGyDvHG9VqCf+J6LYT5H/mrWMLYN9//nxl4zZe9O/xn5iWQYi2Yz9y2FZka/KUU9snOBzD8EGUPo8jxr+aG/zh9SXXE5O46kYnffhrLDLX8gg0fSk9eDl0goayLUaahE1ND4VOOuMlSqFamelpJzWs8rxodg4wucegg1A7nW0ShfXeJ9mHkHPCf+m3sTdOFAtoVhsGSD1wBjmqwWuZvP9O7OLUW8ZvKbLPa2Xo+sX4doDe0fNQfXT9IbHrNU1oX9PGGf43FOwATTF6WgGI7uK0N2yDcbooAbnJHgffwDQyisLu++fd6/Apsmn818CND8NwXncIPSLFN9PqTR0+BQ6vAM38wGKNfyE1i3O+gtD8oyOoRwvqcUwAfC5o9HcUPZWboN7+S2g3jOkWrjHhpYvUHA1tafexMb3FBrCpRhCkO+vqTjy2Zu6KXcuSvtPqI0tL2JQfG3d3Aud4Ks3iVkIbyxseCP3c+jYVCg+QfC5r+AZUFJe6zW0Mr2V2nJw66oMfNyPqYtRC/54gO/fnmFvqXW4ddf91XDcG1mv/gdQz3hFY44XPC/3/kI7Ewif+wtngIJm7E/nP6CVqaepI8O+tWWJKBQe+dUdfwfTex3q2H1/F1cVI6+vzQbglp1IvKGyjnsyrBvfCVn/vVAuHG2sCgNwxwXo11LexWzI7MLS9FvqzJ0RSqUYPYaZsMleVmP99wStT6dV2ZM8knK0O/EeZtNnZUGNMb5pbUs/Cvid3wd81nr0PcD623QSp8s1dHQQy1NqOznO76gnvtlavDuxA/49NkRLcGK41hj8B07RCwHjMD47yXUOWErzWPgj8hZZ84Mybs010ZH8CsofWo1iLd8XfFbRvozU8sesiZzCnekk7qLuKHhcJtgd2R9jySx6NdppxC89Flabj9F+Lox3OuLwegoEJnzZ8aobbgYo2gqlYSzsA0FB0/lB2ZHmbUikMPO2Wtt08xdhhhY3VkwrxD1hKDGRA8bTuzcaYg9QmnTDKhyyfkYqdgnW3i0YTfBEKgK/m3XoNxXS8U3OmvaCtQMdMLu5Uh3AZzXCzIDnqe/Ev3Nh6m15Fd+vFu5qBtJLMSsWYZ1upAbaTfPy/6SupP30W2gg4q+1zYetLSqM+RGj3lOyTuCzRqMYAKO/IdblUb0YLb5A/xgJ/owttOfOpDmzM/Rg00FfQ+zqdmaX0vHursiMW0fw+fcGG0DRFtrQbH8n4CNWpYCP/69nXqeD/2mCO7gTI7YfS8N+bJQ4Nat5cHVPweLdRAPqKrQ89vfCdQafaY1mgDR1pWbUPPo6djdjz3Bo4+KM0TRvZ1sBeN7QUsHXxFjWSiWHI4Q99EpIx2aAOoTPvzR4E3b17dSvPoe3cRdeCSa4Qqhw+57ZtDKzmtyjb9GZi/hOyBzyLv4vFCLwWzbrO4IQ9esUPmte3Tmg8PcNvlmkv1DM+YTyej85sYPYjGeRk19Ag/o0jOhWtHsFlpG5GP07MKK3cEfGoIjfFx9nzKsUOupRzIT+SnFAGmcAfWG9eDs2PaszgK2VepXX8cgvIQtegkqlJuNzEsBnrFPTAJME/tQ0wCSCP/UMMMngTy0DTEL4U8cAkxQ+G8B+Elb0EBeo+6DUp9STeKTu9RQFhYAQEAJCQAgIASEgBISAEBACQkAICAEhIASEgBAQAkJACAgBISAEhIAQEAJCQAgIASEgBISAEBACQkAICAEhIASEgBAQAlOawP8B/Fp990P9WxQAAAAASUVORK5CYII=";
            }
        }

        /// <summary>
        /// A new Capabilities object is built on each call, so a caller that changes the returned
        /// object does not affect later calls. Both sync flags are off by default.
        /// </summary>
        public override Capabilities GetDefaultCapabilities()
        {
            return new Capabilities
            {
                SyncRequirements = false,
                SyncDefects = false
            };
        }

        /// <summary>
        /// Order comes from DisplayOrder and not from the dictionary, whose enumeration order is
        /// not guaranteed. The data source field (1) comes first and the CSV file field (10) comes
        /// last.
        /// </summary>
        public override IEnumerable<FormFieldDto> GetDefaultConfiguration() => GetFormFields().Values.OrderBy(f => f.DisplayOrder);

        /// <summary>
        /// A collection initializer calls Add for each entry, so a repeated key here would throw
        /// when the method runs. Only the data source field sets isRequired and isVisible
        /// explicitly; the rest take FormFieldDto's defaults. System name and time unit are the
        /// only two fields that do not trigger a layout refresh. The data source choices are given
        /// as pairs of stored key and display text.
        /// </summary>
        public static IDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
        {
            { DataSourceFieldKey,  new FormFieldDto(DataSourceFieldKey, Resources.ConfigFormDataSource, isRequired: true, isEditable: true, isVisible: true, triggersLayoutRefresh: true, defaultValue: DataSourceFieldKeyValueConnect,formFieldValueType: FormFieldValueType.Radio).SetPossibleKeyValues(new List<List<string>> { new List<string> { DataSourceFieldKeyValueConnect, Resources.ConfigConnectSapInstance }, new List<string> { DataSourceFieldKeyValueCsv, Resources.ConfigUploadFromCSV } }).SetDisplayOrder(1)},
            { SapInstanceIpAddressFieldKey,  new FormFieldDto(SapInstanceIpAddressFieldKey, Resources.ConfigFormApplicationServer, triggersLayoutRefresh: true, defaultValue: string.Empty).SetDisplayOrder(2)},
            { SystemNameFieldKey, new FormFieldDto(SystemNameFieldKey, Resources.ConfigFormSystemId, triggersLayoutRefresh: false, defaultValue: string.Empty).SetDisplayOrder(3)},
            { SystemNumberFieldKey, new FormFieldDto(SystemNumberFieldKey, Resources.ConfigFormInstanceNumber, triggersLayoutRefresh: true, defaultValue: string.Empty).SetDisplayOrder(4)},
            { ClientFieldKey, new FormFieldDto(ClientFieldKey, Resources.ConfigFormClient, triggersLayoutRefresh: true, defaultValue: string.Empty).SetDisplayOrder(5)},
            { UsernameFieldKey, new FormFieldDto(UsernameFieldKey, Resources.ConfigFormUsername, triggersLayoutRefresh: true, defaultValue: string.Empty).SetDisplayOrder(6)},
            { PasswordFieldKey, new FormFieldDto(PasswordFieldKey, Resources.ConfigFormPassword, triggersLayoutRefresh: true, defaultValue: string.Empty, formFieldValueType: FormFieldValueType.Password).SetDisplayOrder(7)},
            { PollingIntervalFieldKey, new FormFieldDto(PollingIntervalFieldKey, Resources.ConfigFormPollingInterval, triggersLayoutRefresh: true, defaultValue: 24, formFieldValueType: FormFieldValueType.Number).SetDisplayOrder(8) },
            { TimeUnitFieldKey, new FormFieldDto(TimeUnitFieldKey,  Resources.ConfigFormTimeUnit, isEditable:true, triggersLayoutRefresh: false, defaultValue: "Hours").SetPossibleValues(PollingIntervalUnits).SetDisplayOrder(9) },
            { CsvFileFieldKey, new FormFieldDto(CsvFileFieldKey, Resources.ConfigFormCsvFile, triggersLayoutRefresh: true, defaultValue: string.Empty, formFieldValueType: FormFieldValueType.File).SetDisplayOrder(10)},
        };
    }
}
