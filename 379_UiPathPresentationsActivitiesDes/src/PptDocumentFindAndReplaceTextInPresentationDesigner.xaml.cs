/*
 * Keeps the find-and-replace designer's WholeWordsOnly checkbox in line with the SearchFor text.
 * It listens to PropertyChanged on the current model item, subscribing in OnModelItemChanged and
 * unsubscribing when the view unloads. When SearchFor is a literal that contains any character
 * other than a letter or digit, the checkbox is cleared and disabled. Otherwise the checkbox is
 * enabled again. If WholeWordsOnly is then set to true while the checkbox is disabled, the
 * property is forced back to false.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UiPath.Core;
using UiPath.Activities.Contracts;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;

namespace UiPath.Presentations.Activities.Design;

public partial class PptDocumentFindAndReplaceTextInPresentationDesigner
{
	public PptDocumentFindAndReplaceTextInPresentationDesigner()
	{
		InitializeComponent();
		Unloaded += OnUnloaded;
	}

	/// <summary>
	/// Detaching both handlers on unload keeps the model item's PropertyChanged event from holding
	/// a reference to this view.
	/// </summary>
	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		if (ModelItem != null)
		{
			ModelItem.PropertyChanged -= ModelItemOnPropertyChanged;
		}

		Unloaded -= OnUnloaded;
	}

	private const string SearchForPropertyName = "SearchFor";
	private const string WholeWordsOnlyPropertyName = "WholeWordsOnly";

	protected override void OnModelItemChanged(object newItem)
	{
		base.OnModelItemChanged(newItem);
		if (ModelItem != null)
		{
			// Removing the handler before adding it means repeated calls for the same item leave
			// only one subscription.
			ModelItem.PropertyChanged -= ModelItemOnPropertyChanged;
		}

		// A null value or one that is not a ModelItem leaves the designer with no subscription.
		if (newItem is not ModelItem modelItem)
		{
			return;
		}

		modelItem.PropertyChanged += ModelItemOnPropertyChanged;
	}

	private void ModelItemOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == SearchForPropertyName)
		{
			InArgument<string>? inArgument =
				ModelItem.Properties[SearchForPropertyName].ComputedValue as InArgument<string>;

			// Only a literal is inspected. For example, "a.b" contains '.', so it disables the
			// option, while "abc123" or an empty string keeps it enabled. Any non-literal
			// expression, such as a variable, also keeps it enabled.
			if (inArgument?.Expression is Literal<string> literal)
			{
				var hasSpecialChars = literal.Value.Any(c => !char.IsLetterOrDigit(c));
				if (hasSpecialChars)
				{
					//if reserved char or special chars comes in search for
					WholeWordsOnlyCb.IsChecked = false;
					WholeWordsOnlyCb.IsEnabled = false;
					return;
				}
			}

			WholeWordsOnlyCb.IsEnabled = true;
		}
		else if (e.PropertyName == WholeWordsOnlyPropertyName)
		{
			// SetValue(false) raises this event again with false, which fails this check, so the
			// reset does not loop.
			if (!WholeWordsOnlyCb.IsEnabled &&
				ModelItem.Properties[WholeWordsOnlyPropertyName].ComputedValue is bool wholeWords && wholeWords)
			{
				ModelItem.Properties[e.PropertyName].SetValue(false);
			}
		}
	}
}
