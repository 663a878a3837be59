/*
 * Encrypts every settings row named for the SMTP password with the data protection service
 * resolved from the IoC container, and writes the ciphertext back by id. Down runs the same loop
 * but decrypts. Rows are read over a direct connection, while the updates are queued through the
 * migration's Sql method. Null or empty values are left untouched.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using Abp.Configuration;
    using Abp.Dependency;
    using Abp.Domain.Entities;
    using Abp.Threading;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Types;

    public partial class Encrypt_Smtp_Password_Settings : DbLegacyMigration
    {
        /// <summary>
        /// The setting name is bound as a parameter, not formatted into the text.
        /// </summary>
        private const string GetSettingsSqlFormat = @"SELECT Id, Value FROM [dbo].[Settings] WHERE Name = @name;";

        /// <summary>
        /// Values go in as quoted literals, so callers must double single quotes first. The id is a
        /// long formatted directly.
        /// </summary>
        private const string UpdateSettingSqlFormat = @"UPDATE [dbo].[Settings] SET [Value] = '{0}' WHERE Id = {1};";

        public override void Up()
        {
            foreach (var setting in GetSettings())
            {
                // Null or empty values skip both encryption and the update.
                if (!string.IsNullOrEmpty(setting.Value))
                {
                    // A new service scope is resolved and disposed for each row.
                    using (var encryptionProvider = IocManager.Instance.ResolveAsDisposable<UiPath.Orchestrator.Core.DataProtection.Interfaces.IDataProtectionService>())
                    {
                        setting.Value = AsyncHelper.RunSync(() => encryptionProvider.Object.ProtectAsync(setting.Value));
                    }

                    // Doubling single quotes keeps the ciphertext a valid T-SQL literal. For
                    // example, a'b becomes 'a''b'.
                    Sql(string.Format(UpdateSettingSqlFormat, setting.Value?.Replace("'", "''"), setting.Id));
                }
            }
        }

        /// <summary>
        /// Same loop as Up, but it decrypts and writes plaintext back.
        /// </summary>
        public override void Down()
        {
            foreach (var setting in GetSettings())
            {
                if (!string.IsNullOrEmpty(setting.Value))
                {
                    using (var encryptionProvider = IocManager.Instance.ResolveAsDisposable<UiPath.Orchestrator.Core.DataProtection.Interfaces.IDataProtectionService>())
                    {
                        setting.Value = AsyncHelper.RunSync(() => encryptionProvider.Object.UnprotectAsync(setting.Value));
                    }

                    Sql(string.Format(UpdateSettingSqlFormat, setting.Value?.Replace("'", "''"), setting.Id));
                }
            }
        }

        /// <summary>
        /// Returns every row whose Name matches the SMTP password key. Id must be bigint, and a
        /// NULL Value makes GetString throw.
        /// </summary>
        private IEnumerable<Setting> GetSettings()
        {
            var list = new List<Setting>();

            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var command = new SqlCommand())
                {
                    command.CommandText = GetSettingsSqlFormat;
                    command.Connection = connection;
                    command.Parameters.AddWithValue("@name", "Abp.Net.Mail.Smtp.Password");

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var setting = new Setting
                            {
                                Id = reader.GetInt64(0),
                                Value = reader.GetString(1)
                            };

                            list.Add(setting);
                        }

                        return list;
                    }
                }
            }
        }
    }
}
