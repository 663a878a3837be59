namespace UiPath.Form.ActivityLibrary.FormComponent.Formio
{
}
