/*
 * Dialog showing XML text in an AvalonEdit editor for an activity. XmlText indents and breaks the
 * text on set via FormatXml. On get, UnFormatXml strips it back to one line by removing every tab
 * and newline wherever they occur.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using ICSharpCode.AvalonEdit;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    public partial class XMLEditorDialog : WorkflowElementDialog
    {
        public string XmlText
        {
            get { return this.UnFormatXml(AvalonEditor.Text); }
            set { this.AvalonEditor.Text = this.FormatXml(value); }
        }
        #region Constructor
        public XMLEditorDialog(System.Activities.Presentation.Model.ModelItem ownerActivity, string xmlTextValue)
        {
            this.ModelItem = ownerActivity;
            this.Context = ownerActivity.GetEditingContext();
            InitializeComponent();

            this.XmlText = xmlTextValue;
            
        }

        private string UnFormatXml(string xmlText)
        {
            StringBuilder xml = new StringBuilder(xmlText);
            xml.Replace("\t", "");
            xml.Replace(Environment.NewLine, "");
            return xml.ToString();
        }

        private string FormatXml(string xmlText)
        {
            StringBuilder xml = new StringBuilder(xmlText);
            xml.Replace("<webctrl", "\t<webctrl");
            xml.Replace("</webctrl>", "\t</webctrl>");
            // This replacement also hits the tab already added before webctrl tags, so opening and
            // closing webctrl tags end with two tabs. Extract tags end with none after the next
            // two steps, and all other tags with one. Example: <webctrl
            // id='a'/><extract>x</extract> becomes two tabs, <webctrl id='a'/>, newline,
            // <extract>, newline, x</extract>, newline.
            xml.Replace("<", "\t<");
            xml.Replace("\t<extract>", "<extract>");
            xml.Replace("\t</extract>", "</extract>");
            xml.Replace(">", ">" + Environment.NewLine);
            return xml.ToString();
        }
        #endregion
    }
}
