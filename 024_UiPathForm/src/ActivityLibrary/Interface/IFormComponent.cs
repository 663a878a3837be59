/*
 * Contract for components that emit form.io schema JSON, either from a value instance or from a
 * type; depth bounds nested generation.
 */
using System;
using UiPath.Form.ActivityLibrary.FormComponent;

namespace UiPath.Form.ActivityLibrary.Interface
{
    public interface IFormComponent
    {
        string GetSchema(object obj, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null);
        string GetSchema(Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null);
    }
}
