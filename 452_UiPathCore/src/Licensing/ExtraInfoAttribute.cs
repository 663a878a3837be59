/*
 * Attribute that passes its text to DescriptionAttribute and also exposes the same text as a
 * settable Id.
 */
using System;
using System.ComponentModel;

namespace UiPath.Core.Licensing
{
  [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
  public sealed class ExtraInfoAttribute : DescriptionAttribute
  {
    public ExtraInfoAttribute(string description) : base(description)
    {
      Id = description;
    }

    public string Id { set; get; }
  }
}
