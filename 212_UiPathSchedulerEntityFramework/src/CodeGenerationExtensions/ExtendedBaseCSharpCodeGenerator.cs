/*
 * Before the base migration code generator writes a column, the column's DynamicDefaultValueSql
 * annotation is copied into DefaultValueSql and then removed, so the scaffolded migration carries
 * the value as a plain SQL default. A null new value clears any DefaultValueSql the column already
 * had.
 */
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;

namespace UiPath.Scheduler.EntityFramework.CodeGenerationExtensions
{
    public class ExtendedBaseCSharpCodeGenerator : CSharpMigrationCodeGenerator
    {
        public const string DynamicDefaultValueSql = "DynamicDefaultValueSql";

        protected override void Generate(
            ColumnModel column,
            IndentedTextWriter writer,
            bool emitName = false)
        {
            if (column.Annotations.ContainsKey(DynamicDefaultValueSql))
            {
                AnnotationValues annotationValues = column.Annotations[DynamicDefaultValueSql];
                column.DefaultValueSql = annotationValues.NewValue == null ? null : annotationValues.NewValue.ToString();
                // Removing the key after reading it changes the ColumnModel itself, so the base
                // generator and any later reader no longer see this annotation on the column.
                column.Annotations.Remove(DynamicDefaultValueSql);
            }

            base.Generate(column, writer, emitName);
        }
    }
}
