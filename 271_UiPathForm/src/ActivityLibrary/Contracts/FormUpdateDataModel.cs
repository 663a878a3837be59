using System;

namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// A message to a running form: the key of the button that the form should act as if clicked.
    /// </summary>
    [Serializable]
    public class FormUpdateDataModel
    {
        public string TriggerButtonKey { get; set; }
    }
}
