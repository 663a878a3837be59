/*
 * Emits a form.io file-upload schema for storage-upload fields, but only when the calling activity
 * is a task.
 */
using System;
using UiPath.Form.ActivityLibrary.FormDesigner.Formio;
using UiPath.Form.ActivityLibrary.Interface;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio
{
    internal class File : FormComponentBase
    {
        public const string UiPathBucketProviderType = "uipathStorageBucketProvider";

        public override string GetSchema(Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            // Null options, or any calling activity other than CallingActivityNameForTask, yield
            // an empty string.
            if (additionalParams?.CallingActivity != FormIoDesignerConfigBuilder.CallingActivityNameForTask)
            {
                return string.Empty;
            }
            // In this interpolated verbatim string {{ and }} produce literal braces, and the final
            // }} closes the object.
            return @"{""type"":""file"",""label"":""" + label + @""",""key"":""" + key + $@""",""fileMaxSize"": ""100MB"",""input"":true,""tableView"":false,""fileTypes"": [{{ ""label"": """", ""value"": """" }}],""webcam"": false,""storage"": ""{UiPathBucketProviderType}""}}";
        }
    }
}
