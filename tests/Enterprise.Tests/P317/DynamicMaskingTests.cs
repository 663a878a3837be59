using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using UiPath.DatabaseMask;
using UiPath.DatabaseMask.Sql;
using Xunit;

namespace Enterprise.Tests.P317
{
    public class DynamicMaskingTests
    {
        [Table("Customers")]
        public class Customer
        {
            public int Id { get; set; }

            [Mask(MaskType.Email)]
            public string Email { get; set; }

            public string Phone { get; set; }
        }

        private static string Sql(params MigrationOperation[] operations) =>
            string.Join("\n", new DynamicMaskingSqlServerMigrationSqlGenerator().Generate(operations, "2008").Select(s => s.Sql));

        private static ColumnModel Column(string name, object oldMask, object newMask, bool annotated = true)
        {
            var annotations = annotated
                ? new Dictionary<string, AnnotationValues> { [MaskAnnotation.AnnotationName] = new AnnotationValues(oldMask, newMask) }
                : new Dictionary<string, AnnotationValues>();
            return new ColumnModel(System.Data.Entity.Core.Metadata.Edm.PrimitiveTypeKind.String, null) { Name = name, MaxLength = 100, Annotations = annotations };
        }

        [Fact]
        public void Mask_operations_of_a_migration_become_alter_column_statements()
        {
            var sql = Sql(new AddMaskOperation("dbo.Customers", "Phone", Functions.CustomString(1, "X'X", 2)),
                new DropMaskOperation("dbo.Customers", "Email"));

            Assert.Contains("ALTER TABLE [dbo].[Customers] ALTER COLUMN [Phone] ADD MASKED WITH (FUNCTION = 'partial(1, \"X''X\", 2)')", sql);
            Assert.Contains("ALTER TABLE [dbo].[Customers] ALTER COLUMN [Email] DROP MASKED", sql);
        }

        [Fact]
        public void Each_mask_type_has_its_function_text_and_the_annotation_escapes_quotes_for_a_migration_literal()
        {
            Assert.Equal("default()", Functions.MaskAttributeToMaskFunction(new MaskAttribute()).GetRepresentation());
            Assert.Equal("email()", Functions.MaskAttributeToMaskFunction(new MaskAttribute(MaskType.Email)).GetRepresentation());
            Assert.Equal("random(1, 100)", Functions.MaskAttributeToMaskFunction(new MaskAttribute(MaskType.Random) { StartRange = 1, EndRange = 100 }).GetRepresentation());
            var custom = new MaskAnnotation(new MaskAttribute(MaskType.CustomString) { Prefix = 1, Padding = "XX", Suffix = 2 });
            Assert.Equal("partial(1, \\\"XX\\\", 2)", custom.ToString());
            Assert.Throws<System.ArgumentException>(() => Functions.MaskAttributeToMaskFunction(new MaskAttribute((MaskType)42)));
        }

        [Fact]
        public void Created_or_added_masked_columns_get_masked_and_a_removed_annotation_drops_the_mask()
        {
            var create = new CreateTableOperation("dbo.Customers");
            create.Columns.Add(Column("Email", null, "email()"));
            create.Columns.Add(Column("Phone", null, null, annotated: false));
            var sql = Sql(create, new AddColumnOperation("dbo.Customers", Column("Secret", "default()", null)));

            Assert.Contains("CREATE TABLE [dbo].[Customers]", sql);
            Assert.Contains("ALTER TABLE [dbo].[Customers] ALTER COLUMN [Email] ADD MASKED WITH (FUNCTION = 'email()')", sql);
            Assert.DoesNotContain("[Phone] ADD MASKED", sql);
            Assert.Contains("ALTER TABLE [dbo].[Customers] ALTER COLUMN [Secret] DROP MASKED", sql);
        }

        [Fact]
        public void Altering_a_column_keeps_its_mask_unless_the_change_sets_or_removes_one()
        {
            var statements = new DynamicMaskingSqlServerMigrationSqlGenerator().Generate(new MigrationOperation[] {
                new AlterColumnOperation("dbo.Customers", Column("Phone", null, null, annotated: false), false),
                new AlterColumnOperation("dbo.Customers", Column("Email", "default()", "email()"), false),
                new AlterColumnOperation("dbo.Customers", Column("Secret", "default()", null), false),
            }, "2008").Select(s => s.Sql).ToList();

            Assert.Equal(3, statements.Count);
            Assert.Contains("SELECT @varMask0 = masking_function FROM sys.masked_columns WHERE [object_id] = OBJECT_ID('[dbo].[Customers]') AND [name] = 'Phone'", statements[0]);
            Assert.Contains("ALTER TABLE [dbo].[Customers] ALTER COLUMN [Phone] [nvarchar](100) NULL", statements[0]);
            Assert.Contains("IF @varMask0 IS NOT NULL\n\tEXECUTE('ALTER TABLE [dbo].[Customers] ALTER COLUMN [Phone] ADD MASKED WITH (FUNCTION =''' + @varMask0 + ''')')", statements[0].Replace("\r", ""));
            Assert.Contains("DECLARE @varMask1", statements[1]);
            Assert.Contains("ALTER TABLE [dbo].[Customers] ALTER COLUMN [Email] ADD MASKED WITH (FUNCTION = 'email()')", statements[1]);
            Assert.DoesNotContain("+ @varMask1", statements[1]);
            Assert.DoesNotContain("ADD MASKED", statements[2].Replace("DROP MASKED", ""));
        }

        [Fact]
        public void The_convention_and_the_fluent_calls_put_the_mask_annotation_on_the_column()
        {
            var builder = new DbModelBuilder();
            builder.Conventions.Add(new MaskAnnotationConvention());
            builder.Entity<Customer>().Property(c => c.Phone).HasCustomStringMaskAnnotation(1, "XX", 2);
            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));

            var columns = model.StoreModel.EntityTypes.Single().Properties;
            string Mask(string column) => columns.Single(p => p.Name == column).MetadataProperties
                .Single(m => m.Name.EndsWith(":" + MaskAnnotation.AnnotationName)).Value.ToString();
            Assert.Equal("email()", Mask("Email"));
            Assert.Equal("partial(1, \\\"XX\\\", 2)", Mask("Phone"));
        }
    }
}
