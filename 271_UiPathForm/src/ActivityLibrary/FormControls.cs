namespace UiPath.Form.ActivityLibrary
{
    /// <summary>
    /// The controls the form designer can offer in its palette (see FormDesignOptions.VisibleFormControls).
    /// </summary>
    public enum FormControls
    {
        TextField, Number, Password, Label, TextArea, Textarea, Checkbox, SelectBox, DropDown, Radio, RadioButton,
        Button, FilePath, Email, URL, PhoneNumber, DateTime, Datetime, Day, Time, Currency, HTML, HtmlElement,
        Survey, Content, File, Signature, Address, Hidden, Container, DataGrid, Datagrid, DataMap, EditGrid,
        Editgrid, ReadOnlyGrid, ReadonlyGrid, DataTable, MultiPleList, DataGrid2, Datagrid2, Columns, FieldSet, Fieldset, Panel,
        Table, Tabs, Well
    }
}
