/*
 * Holds the SAP connector's fixed values: its type identifier, the camelCase keys of its form
 * fields, polling defaults, an inline icon, data-source choice keys and background-task timings.
 * The keys start with a lowercase letter, while MigrationConfig spells the matching database names
 * in PascalCase, so the two sets of names cannot be swapped for each other.
 */
namespace UiPath.TestManagementHub.Sap.Connector
{
    public static class SapConnectorConstants
    {
        public const string ConnectorType = "Sap";

        /// <summary>
        /// Form field keys. They differ from MigrationConfig's names only in the case of the first
        /// letter, for example "pollingInterval" versus "PollingInterval".
        /// </summary>
        public const string Username = "username";
        public const string Password = "password";
        public const string PollingInterval = "pollingInterval";
        public const string TimeUnit = "timeUnit";
        /// <summary>
        /// The number has no unit on its own and is read with DefaultTimeUnit. 24 with "Hours"
        /// gives one day, but 24 with "Minutes" would mean 24 minutes, so change the two defaults
        /// together.
        /// </summary>
        public const int DefaultPollingInterval = 24;
        public const string DefaultTimeUnit = "Hours";

        /// <summary>
        /// Icon embedded inline as a base64 PNG data URI, so it can be used directly as an image
        /// source without a separate file.
        /// </summary>
        public const string PngIcon =
            "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAGAAAABgCAYAAADimHc4AAAAAXNSR0IArs4c6QAAAERlWElmTU0AKgAAAAgAAYdpAAQAAAABAAAAGgAAAAAAA6ABAAMAAAABAAEAAKACAAQAAAABAAAAYKADAAQAAAABAAAAYAAAAACpM19OAAAIqElEQVR4Ae2aaWxc1RXHz30TOxtKiQnZwJ6ZErGkrBJNQaWSEaXhA7QsAsQnIiEa2zgExCIhEWoqIRapDWkSLxKIhJZFQAoSIAQSm8Im0hbaVE0KhNkUnBgSkpaQlHje7f/MeDzP8+59fjN+NmPrXGnm3XvuduZ37nLufUMkQQgIASEgBISAEBACQkAICAEhIASEgBAQAkJACAgBISAEhIAQEAJCQAgIASEgBISAEBACQkAICIGpRkBZf9DKlLbmSUZ1BBTdS73JLlMlxyQUWYQEAuBzL2KACFn7mhoFvhjARyxCQQj4YoAIeY9oKiR8McAIahElqoAvBoiI+XAzVcLnetOGK1cXOUiK3sIevoOU/pI0HcBzDpqYS1otQfos5J9CWodrX6kdqHvEqIKmZiI9z5hH6iv0kzPnDUtnoP4xSP0AerGO4xNqgM+KhANUUlnR26Sd++iiljfoGpUviY3PVfvm0NH/XkykLoUhrgaE2cZySu2jhfGzqUt9Z8xvz1xPrt5kzCP1HPXG2815BmnbnvnkHPkRuXQhdLoWJU42lKpeVCN87ijkQUwdQtEV1Bd/rnrtUOOW1LF0RN2DH32rv75aT32Jm/3yIUnHwDGU/3aP2YBOL3QKb4DKTtpTl2PGroVeicqs0OkxwOc+Rj8HKHWYYvqCmuFzLw8nD+BHLuGoL0yjTT6ZV9A9/xsMkz97RZHFe5Iv0Ax9DtrfVlObY4TPfYYwAN1N3cmPa1KwVKkj+wtELyslPc/ttDHxN0/aHFXqcXNGBFIeHMpZDiMMVNVaBPC5v2ADKPURLYg/PKpiXbqRurS5rS5sxK671tiGozYZ5ZXCBdhzlNpdKY4s3RP/GkZYE7q9iOBzf6Ntwk9gc3SNinWmTqVBYuO0Un96OgC51JbuR/ojeEQvk9PwLG08cR/tzbZj+Vnqa0OpQWqc+YRPbhKwDm0pLnunKdso481bux1Y47/D6N6LPeRdmjltM61t3m8sr2Y+SXRoPfIajfklYYTwuUnzqC115jjbS1HfcxCbp6bl+Ewv5GnMAK1PwOdSeBk9lB/MUXv6EaTv9dVlgdav0LoFABMyaGdzyJLFYq67GLotQ0cXoK+rEP89Hc5vo47UQmM7xb3mfWNeSRgxfG422ADkflPq2/dUajNG/aBPXhJoPRPu4w348XNLohHPmGX5sS1lffF/ob+/jmij2oTWPyRX3WivprLWvHGAz30FGyDvHG9VqCf+J6LYT5H/mrWMLYN9//nxl4zZe9O/xn5iWQYi2Yz9y2FZka/KUU9snOBzD8EGUPo8jxr+aG/zh9SXXE5O46kYnffhrLDLX8gg0fSk9eDl0goayLUaahE1ND4VOOuMlSqFamelpJzWs8rxodg4wucegg1A7nW0ShfXeJ9mHkHPCf+m3sTdOFAtoVhsGSD1wBjmqwWuZvP9O7OLUW8ZvKbLPa2Xo+sX4doDe0fNQfXT9IbHrNU1oX9PGGf43FOwATTF6WgGI7uK0N2yDcbooAbnJHgffwDQyisLu++fd6/Apsmn818CND8NwXncIPSLFN9PqTR0+BQ6vAM38wGKNfyE1i3O+gtD8oyOoRwvqcUwAfC5o9HcUPZWboN7+S2g3jOkWrjHhpYvUHA1tafexMb3FBrCpRhCkO+vqTjy2Zu6KXcuSvtPqI0tL2JQfG3d3Aud4Ks3iVkIbyxseCP3c+jYVCg+QfC5r+AZUFJe6zW0Mr2V2nJw66oMfNyPqYtRC/54gO/fnmFvqXW4ddf91XDcG1mv/gdQz3hFY44XPC/3/kI7Ewif+wtngIJm7E/nP6CVqaepI8O+tWWJKBQe+dUdfwfTex3q2H1/F1cVI6+vzQbglp1IvKGyjnsyrBvfCVn/vVAuHG2sCgNwxwXo11LexWzI7MLS9FvqzJ0RSqUYPYaZsMleVmP99wStT6dV2ZM8knK0O/EeZtNnZUGNMb5pbUs/Cvid3wd81nr0PcD623QSp8s1dHQQy1NqOznO76gnvtlavDuxA/49NkRLcGK41hj8B07RCwHjMD47yXUOWErzWPgj8hZZ84Mybs010ZH8CsofWo1iLd8XfFbRvozU8sesiZzCnekk7qLuKHhcJtgd2R9jySx6NdppxC89Flabj9F+Lox3OuLwegoEJnzZ8aobbgYo2gqlYSzsA0FB0/lB2ZHmbUikMPO2Wtt08xdhhhY3VkwrxD1hKDGRA8bTuzcaYg9QmnTDKhyyfkYqdgnW3i0YTfBEKgK/m3XoNxXS8U3OmvaCtQMdMLu5Uh3AZzXCzIDnqe/Ev3Nh6m15Fd+vFu5qBtJLMSsWYZ1upAbaTfPy/6SupP30W2gg4q+1zYetLSqM+RGj3lOyTuCzRqMYAKO/IdblUb0YLb5A/xgJ/owttOfOpDmzM/Rg00FfQ+zqdmaX0vHursiMW0fw+fcGG0DRFtrQbH8n4CNWpYCP/69nXqeD/2mCO7gTI7YfS8N+bJQ4Nat5cHVPweLdRAPqKrQ89vfCdQafaY1mgDR1pWbUPPo6djdjz3Bo4+KM0TRvZ1sBeN7QUsHXxFjWSiWHI4Q99EpIx2aAOoTPvzR4E3b17dSvPoe3cRdeCSa4Qqhw+57ZtDKzmtyjb9GZi/hOyBzyLv4vFCLwWzbrO4IQ9esUPmte3Tmg8PcNvlmkv1DM+YTyej85sYPYjGeRk19Ag/o0jOhWtHsFlpG5GP07MKK3cEfGoIjfFx9nzKsUOupRzIT+SnFAGmcAfWG9eDs2PaszgK2VepXX8cgvIQtegkqlJuNzEsBnrFPTAJME/tQ0wCSCP/UMMMngTy0DTEL4U8cAkxQ+G8B+Elb0EBeo+6DUp9STeKTu9RQFhYAQEAJCQAgIASEgBISAEBACQkAICAEhIASEgBAQAkJACAgBISAEhIAQEAJCQAgIASEgBISAEBACQkAICAEhIASEgBAQAlOawP8B/Fp990P9WxQAAAAASUVORK5CYII=";

        public const string DataSource = "dataSource";
        /// <summary>
        /// The member name is IPaddress, with a lowercase "a", while its value is "ipAddress";
        /// refer to it by this exact member name.
        /// </summary>
        public const string IPaddress = "ipAddress";
        public const string SystemName = "systemName";
        public const string SystemNumber = "systemNumber";
        public const string Client = "client";

        /// <summary>
        /// Keys for the CSV file and for the two ways of supplying data: connecting to a SAP
        /// instance or uploading a CSV.
        /// </summary>
        public const string CsvFile = "csvFile";
        public const string ConnectSapInstance = "connectSapInstance";
        public const string UploadFromCSV = "uploadFromCSV";

        /// <summary>
        /// 3600 seconds is one hour between scheduler checks. A single scheduled task is allowed
        /// 120 seconds, which is two minutes.
        /// </summary>
        public const int SchedulerBackgroundTaskCheckIntervalSeconds = 3600;
        public const int SchedulerBackgroundTaskTimeoutSeconds = 120;

        /// <summary>
        /// Unlike its neighbours, this value is in minutes. Two minutes equals 120 seconds, the
        /// same span as SchedulerBackgroundTaskTimeoutSeconds. The polling task timeout of 60
        /// seconds is half of that.
        /// </summary>
        public const int BackgroundTaskContinueTimeoutMinutes = 2;
        public const int PollingBackgroundTaskTimeoutSeconds = 60;
    }
}
