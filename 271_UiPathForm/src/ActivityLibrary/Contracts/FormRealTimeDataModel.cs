using System;

namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// A message on the pipe between the activities' process and the form host: the form's first
    /// render data, later data, the show-window request, and the data of a closed form.
    /// </summary>
    [Serializable]
    public class FormRealTimeDataModel
    {
        public string Data { get; set; }

        public string InitialRenderData { get; set; }

        public bool ShowWindow { get; set; }

        public bool RunDoBlockFirst { get; set; }

        public bool IsFormClosed { get; set; }
    }
}
