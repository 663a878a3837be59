/*
 * Base for form components: both schema overloads return an empty string, so a subclass overrides
 * only the overload it supports and callers get an empty string from the other.
 */
using UiPath.Form.ActivityLibrary.Interface;
using System;

namespace UiPath.Form.ActivityLibrary.FormComponent
{
    public abstract class FormComponentBase : IFormComponent
    {
        public virtual string GetSchema(object obj, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            return string.Empty;
        }
        public virtual string GetSchema(Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            return string.Empty;
        }
    }
}
