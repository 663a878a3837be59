/*
 * Maps each FormControls value to the type string Formio.js uses for the matching component, so
 * designer controls can be written as Formio schema entries. It is a stateless lookup: one switch
 * assigns the string and a single return hands it back. Any enum value without a case yields null
 * instead of throwing, so callers must check the result before using it as a type name.
 */
using UiPath.Form.ActivityLibrary.Utilities;

namespace UiPath.Form.ActivityLibrary.FormDesigner.Formio
{
    /// <summary>
    /// Utitlity to convert form control name to equivalent form io control name
    /// </summary>
    class FormIoControls
    {
        /// <summary>
        /// Resolve input control equivalent formio control type name
        /// </summary>
        /// <param name="formControl">formControl. input</param>
        /// <returns>Formio control type name, or null when there is none</returns>
        public static string Resolve(FormControls formControl)
        {
            // Assigned in every branch, including default, so the single return always has either
            // a type string or an explicit null.
            string formTypeControl;
            // Most cases map to the all-lower-case control name; the values are emitted verbatim,
            // so the camel-cased ones must keep their exact casing.
            switch (formControl)
            {
                case FormControls.TextField:
                    formTypeControl = "textfield";
                    break;
                case FormControls.Checkbox:
                    formTypeControl = "checkbox";
                    break;
                case FormControls.TextArea:
                    formTypeControl = "textarea";
                    break;
                // PhoneNumber keeps camel case ("phoneNumber") rather than the all-lower form most
                // other cases use.
                case FormControls.PhoneNumber:
                    formTypeControl = "phoneNumber";
                    break;
                case FormControls.Button:
                    formTypeControl = "button";
                    break;
                case FormControls.Email:
                    formTypeControl = "email";
                    break;
                case FormControls.Password:
                    formTypeControl = "password";
                    break;
                // DropDown, MultiPleList and HTML are the cases whose Formio names differ from the
                // enum member: "select", "selectboxes" and "htmlelement".
                case FormControls.DropDown:
                    formTypeControl = "select";
                    break;
                case FormControls.MultiPleList:
                    formTypeControl = "selectboxes";
                    break;
                case FormControls.RadioButton:
                    formTypeControl = "radio";
                    break;
                case FormControls.Currency:
                    formTypeControl = "currency";
                    break;
                case FormControls.Signature:
                    formTypeControl = "signature";
                    break;
                case FormControls.DateTime:
                    formTypeControl = "datetime";
                    break;
                case FormControls.Time:
                    formTypeControl = "time";
                    break;
                case FormControls.Day:
                    formTypeControl = "day";
                    break;
                case FormControls.Survey:
                    formTypeControl = "survey";
                    break;
                case FormControls.Content:
                    formTypeControl = "content";
                    break;
                case FormControls.HTML:
                    formTypeControl = "htmlelement";
                    break;
                case FormControls.Address:
                    formTypeControl = "address";
                    break;
                case FormControls.Number:
                    formTypeControl = "number";
                    break;
                case FormControls.File:
                    formTypeControl = "file";
                    break;
                case FormControls.Columns:
                    formTypeControl = "columns";
                    break;
                case FormControls.Fieldset:
                    formTypeControl = "fieldset";
                    break;
                case FormControls.Panel:
                    formTypeControl = "panel";
                    break;
                case FormControls.Table:
                    formTypeControl = "table";
                    break;
                case FormControls.Well:
                    formTypeControl = "well";
                    break;
                case FormControls.Datagrid:
                    formTypeControl = "datagrid";
                    break;
                // Datagrid and Datagrid2 are separate enum members with separate Formio type
                // strings.
                case FormControls.Datagrid2:
                    formTypeControl = "datagrid2";
                    break;
                case FormControls.Editgrid:
                    formTypeControl = "editgrid";
                    break;
                case FormControls.ReadOnlyGrid:
                    formTypeControl = "readonlygrid";
                    break;
                case FormControls.Container:
                    formTypeControl = "container";
                    break;
                case FormControls.URL:
                    formTypeControl = "url";
                    break;
                case FormControls.Label:
                    formTypeControl = "label";
                    break;
                case FormControls.Tabs:
                    formTypeControl = "tabs";
                    break;
                // Like PhoneNumber, FilePath keeps a camel-cased type string.
                case FormControls.FilePath:
                    formTypeControl = "filePath";
                    break;
                case FormControls.Hidden:
                    formTypeControl = "hidden";
                    break;
                // Unmapped values fall through to null here rather than raising an error.
                default:
                    formTypeControl = null;
                    break;
            }

            return formTypeControl;
        }
    }
}
