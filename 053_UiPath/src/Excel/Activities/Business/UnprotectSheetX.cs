/*
 * Removes protection from a worksheet, using a password that comes from either a SecureString or a
 * plain string argument. CacheMetadata makes sure exactly one of the two password arguments is
 * set, and warns when the plain one is a literal. At run time the password is resolved, checked
 * for presence along with the sheet, and the workbook that owns the sheet unprotects it by name on
 * a worker task.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Security;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// This activity unprotects a worksheet.
    /// </summary>
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class UnprotectSheetX : ExcelBusinessActivity
    {
        /// <summary>
        /// Specifies the worksheet to unprotect .
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.Activity_UnprotectSheetX_Property_Sheet_Name))]
        [RequiredArgument]
        public InArgument<ISheetRef> Sheet { get; set; }

        /// <summary>
        /// Specifies the password to unlock the worksheet.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.Activity_UnprotectSheetX_Property_Password_Name))]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// This argument is only kept for backwards compatibility purposes and has no effect.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public bool IsPasswordHidden { get; set; }

        /// <summary>
        /// Specifies the password to unlock the worksheet as a secure string.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.Activity_UnprotectSheetX_Property_SecurePassword_Name))]
        public InArgument<SecureString> SecurePassword { get; set; }

        /// <inheritdoc />
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            var password = Password?.Expression;
            var securePassword = SecurePassword?.Expression;

            // Only a literal expression triggers the warning; a plain password that comes from a
            // variable or expression passes silently.
            if (password is System.Activities.Expressions.Literal<string>)
            {
                metadata.AddValidationError(new ValidationError(Resources.PlainTextPasswordWarning, isWarning: true));
            }

            // The two password sources are mutually exclusive, and one of them is required, so
            // these two checks together permit exactly one.
            if (password is not null && securePassword is not null)
            {
                metadata.AddValidationError(Resources.ValidationError_BothPasswordPropertiesCannotBeSet);
            }

            if (password is null && securePassword is null)
            {
                metadata.AddValidationError(Resources.ValidationError_PasswordIsRequired);
            }
        }

        /// <inheritdoc />
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, System.Threading.CancellationToken cancellationToken)
        {
            var worksheet = Sheet.Get(context);
            // SecurePassword takes precedence, then Password. The final empty-string fallback
            // keeps the value non-null, so a missing password surfaces through CheckParams as the
            // password-required error.
            var password = SecurePassword.GetString(context, false) ?? Password.Get(context) ?? string.Empty;
            CheckParams(worksheet, password);
            await Task.Run(() =>
            {
                UnprotectSheetInteral(worksheet, password);
            }, cancellationToken);
            return _ => { };
        }

        internal static void CheckParams(ISheetRef sheet, string password)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(Resources.ProtectSheet_SheetPropertyIsNull);
            }

            // Both null and empty passwords are rejected here, even though the sheet might have
            // been protected without one.
            if (password.IsNullOrEmpty())
            {
                throw new ArgumentNullException(Resources.ProtectSheet_PasswordIsRequired);
            }
        }

        internal static void UnprotectSheetInteral(ISheetRef sheet, string password)
            => sheet.AsInternal().Parent.GetWorkbook().UnprotectSheet(sheet.Name, password);
    }
}
