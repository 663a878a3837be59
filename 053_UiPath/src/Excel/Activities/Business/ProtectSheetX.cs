/*
 * Protects a worksheet with a password and a set of extra permissions. At design time,
 * CacheMetadata requires exactly one of the plain Password or SecurePassword to be set, and it
 * warns when the plain one is a literal. At run time the secure value is preferred, and
 * CheckParams rejects a missing sheet or an empty password. ProtectSheetInteral then runs on a
 * worker task and passes the sheet name, the password and the permissions to the parent workbook.
 * Nothing is returned to the workflow.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class ProtectSheetX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.ProtectSheetXSheetDisplayName))]
        [RequiredArgument]
        public InArgument<ISheetRef> Sheet { get; set; }

        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.ProtectSheetXPasswordDisplayName))]
        public InArgument<string> Password { get; set; }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool IsPasswordHidden { get; set; }

        [LocalizedCategory("Options"), LocalizedDisplayName(nameof(Resources.ProtectSheetXAdditionalPermissionsDisplayName))]
        public ProtectSheetAdditionalPermissions AdditionalPermissions { get; set; }

        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.ProtectSheetXSecurePasswordDisplayName))]
        public InArgument<SecureString> SecurePassword { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // A literal expression means the password is written in the workflow itself. The
            // second argument, true, makes this a warning and not an error.
            if (this.Password?.Expression is Literal<string>)
            {
                metadata.AddValidationError(new ValidationError(Resources.PlainTextPasswordWarning, true));
            }

            // Setting both properties, or neither, raises an error, so a valid activity has
            // exactly one password source.
            if (this.Password?.Expression != null && this.SecurePassword?.Expression != null)
            {
                metadata.AddValidationError(Resources.ProtectSheet_BothPasswordPropertiesSetError);
            }

            if (this.Password?.Expression == null && this.SecurePassword?.Expression == null)
            {
                metadata.AddValidationError(Resources.ProtectSheet_PasswordIsRequired);
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var worksheet = Sheet.Get(context);
            // The secure password is used when it yields a non-null string, and otherwise the
            // plain one is used. Null from both becomes an empty string, which CheckParams then
            // rejects.
            string password = SecurePassword.GetString(context, false) ?? Password.Get(context) ?? string.Empty;
            CheckParams(worksheet, password);

            await Task.Run(() =>
            {
                ProtectSheetInteral(worksheet, password, AdditionalPermissions);
            }, cancellationToken);

            // The callback is empty because this activity has no output argument to set.
            return (resumeContext) =>
            {
            };
        }

        internal static void CheckParams(ISheetRef sheet, string password)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(Resources.ProtectSheet_SheetPropertyIsNull);
            }

            // This also refuses the empty-string fallback produced when neither password property
            // gave a value.
            if (password.IsNullOrEmpty())
            {
                throw new ArgumentNullException(Resources.ProtectSheet_PasswordIsRequired);
            }
        }

        internal static void ProtectSheetInteral(ISheetRef sheet, string password, ProtectSheetAdditionalPermissions additionalPermissions)
        {
            // The workbook is reached through the sheet reference's parent, and the sheet is
            // identified to it only by name.
            sheet.AsInternal().Parent.GetWorkbook().ProtectSheet(sheet.Name,
                                                                  password,
                                                                  additionalPermissions);
        }
    }
}
