using Abp.Configuration;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.SqlClient;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Update_PasswordComplexity_Setting : DbLegacyMigration, IMigrationMetadata
    {
        
        private const string GetSettingsSqlFormat =
            "SELECT Id, Value " +
            "FROM [dbo].[Settings] " +
            "WHERE Name = '{0}';";
        
        private const string UpdateSettingSqlFormat =
            "UPDATE [dbo].[Settings] " +
            "SET [Value] = '{0}' " +
            "WHERE Id = {1};";

        private readonly ResourceManager Resources = new ResourceManager(typeof(Update_PasswordComplexity_Setting));
        
        string IMigrationMetadata.Id
        {
            get { return "201803141502280_Update_PasswordComplexity_Setting"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            foreach (var setting in GetSettings())
            {
                if (!string.IsNullOrEmpty(setting.Value))
                {
                    setting.Value = PasswordComplexitySetting.FromRegex(setting.Value).Serialize();
                    Sql(string.Format(UpdateSettingSqlFormat, EscapeSqlLiteral(setting.Value), setting.Id));
                }
            }
        }
        
        public override void Down()
        {
            foreach (var setting in GetSettings())
            {
                if (!string.IsNullOrEmpty(setting.Value))
                {
                    setting.Value = JsonConvert.DeserializeObject<PasswordComplexitySetting>(setting.Value).ToRegex().Regex;
                    Sql(string.Format(UpdateSettingSqlFormat, EscapeSqlLiteral(setting.Value), setting.Id));
                }
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
        
        private IEnumerable<Setting> GetSettings()
        {
            List<Setting> settings = new List<Setting>();
            
            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                
                using (SqlCommand sqlCommand = new SqlCommand(string.Format(GetSettingsSqlFormat, "PasswordComplexity"), sqlConnection))
                using (var dataReader = sqlCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        settings.Add(new Setting
                        {
                            Id = dataReader.GetInt64(0),
                            Value = dataReader.GetString(1)
                        });
                    }
                }
            }

            return settings;
        }
    }
}
