/*
 * Designer that holds an OCR engine activity and wires it to the document being digitized. The
 * engine slot only accepts activities that yield rectangle-to-text pairs. After loading, it
 * listens for changes on the engine model item. When a non-null Handler is set, it binds the
 * handler's Image to an "Image" argument and turns on ExtractWords.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using UiPath.Shared.Activities.Services;

namespace UiPath.IntelligentOCR.Activities.Design.Digitization
{
	public partial class DigitizeDocumentDesigner : ActivityDesigner
	{
		private const string OcrEngineTypeName = "OCREngine";
		
		public DigitizeDocumentDesigner()
		{
			InitializeComponent();
			// Drops of other activity kinds into the engine slot are refused.
			OCREngineContainer.AllowedItemType = typeof(Activity<IEnumerable<KeyValuePair<Rectangle, string>>>);
			Loaded += DigitizeDocumentDesigner_Loaded;
		}

		private void DigitizeDocumentDesigner_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Subscribing here, once the designer is loaded with its model item, lets later
				// Handler changes reach OcrEngineChanged.
				ModelItem.Properties[OcrEngineTypeName].Value.PropertyChanged += OcrEngineChanged;
			}
			catch (Exception ex)
			{
				// Failures are traced rather than thrown, so the designer still opens.
				Trace.TraceError($"Error when loading the OCR engine activity: {ex.Message }");
			}
		}

		private void OcrEngineChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				// Bind Image property of OCR implementation with the Image property of this IDigitizedDocument
				if (e.PropertyName == "Handler" &&
				    ModelItem.Properties[OcrEngineTypeName].Value.Properties["Handler"].ComputedValue != null)
				{
					// Only runs when Handler has a value, so clearing the handler leaves nothing
					// to rebind.
					var interpretTextModelItem = ModelItem.Properties[OcrEngineTypeName].Value.Properties[@"Handler"].Value;
					interpretTextModelItem.Properties["Image"].SetValue(ArgumentFactoryHelper.CreateValueArgument<Image>("Image"));
					interpretTextModelItem.Properties["ExtractWords"].SetValue(true);
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError($"Error when changing the OCR engine activity: {ex.Message }");
			}
		}
	}
}
