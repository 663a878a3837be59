namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// What the form designer hands back: the edited schema and the size and theme chosen for the
    /// form (null where the designer left them unset).
    /// </summary>
    public class FormModel
    {
        public string Schema { get; set; }

        public int? FormHeight { get; set; }

        public int? FormWidth { get; set; }

        public string FormTheme { get; set; }
    }
}
