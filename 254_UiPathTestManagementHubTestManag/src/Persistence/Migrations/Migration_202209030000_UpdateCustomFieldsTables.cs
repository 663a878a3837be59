/*
 * Redefines the text columns of the two custom field tables in the tmcore schema. Both Name
 * columns become 255-character strings, while Description and Value become nullable 1024-character
 * strings. Each Alter call issues its own column change, so the four changes run in the order
 * written. Down changes nothing, so rolling back leaves the new column definitions in place.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    [Migration(202209030000)]
    public class Migration_202209030000_UpdateCustomFieldsTables : Migration
    {
        private const string Table_CustomField_Definitions = "CustomFieldDefinitions";
        private const string Table_CustomField_Values = "CustomFieldValues";
        private const string Schema_Name = "tmcore";

        /// <summary>
        /// Two length limits: 255 for the names and 1024 for the longer free-text columns.
        /// </summary>
        const int SHORT_LENGTH = 255;
        const int MEDIUM_LENGTH = 1024;

        public override void Up()
        {
            //Update table 'CustomFieldDefinitions'
            Alter
                .Table(Table_CustomField_Definitions)
                .InSchema(Schema_Name)
                .AlterColumn("Name")
                    .AsString(SHORT_LENGTH);

            // Description is the only column of the definitions table given Nullable(), so a field
            // definition may have no description.
            Alter
                .Table(Table_CustomField_Definitions)
                .InSchema(Schema_Name)
                .AlterColumn("Description")
                    .AsString(MEDIUM_LENGTH)
                    .Nullable();

            //Update table 'CustomFieldValues'
            Alter
                .Table(Table_CustomField_Values)
                .InSchema(Schema_Name)
                .AlterColumn("Name")
                    .AsString(SHORT_LENGTH);

            Alter
                .Table(Table_CustomField_Values)
                .InSchema(Schema_Name)
                .AlterColumn("Value")
                    .AsString(MEDIUM_LENGTH)
                    .Nullable();
        }

        public override void Down()
        {
        }
    }
}
