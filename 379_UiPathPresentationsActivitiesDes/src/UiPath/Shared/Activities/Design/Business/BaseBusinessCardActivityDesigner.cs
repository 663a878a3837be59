using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Shared.Activities.Design.Business
{
    /// <summary>
    /// Designer of a card: an activity whose body hands its inner activities a <typeparamref name="T"/> through the
    /// body's delegate argument (Body.Argument). The card's variable is renamed from a text box; a name that is no
    /// identifier, or that a variable or delegate argument around or inside the card already has, is refused with
    /// the message that the card's designer words.
    /// </summary>
    public abstract class BaseBusinessCardActivityDesigner<T> : ActivityDesigner
    {
        protected abstract string GetInvalidVariableNameErrorMessage(string newName);

        protected abstract string GetDuplicateVariableNameInParentsErrorMessage(string newName);

        protected abstract string GetDuplicateVariableNameInChildrenErrorMessage(string newName);

        /// <summary>The message for a name that <see cref="VariableNameExists"/> finds taken elsewhere.</summary>
        protected virtual string GetDuplicateVariableNameErrorMessage(string newName) => GetDuplicateVariableNameInParentsErrorMessage(newName);

        /// <summary>Whether the name is taken outside the workflow's tree (by default: nowhere).</summary>
        protected virtual bool VariableNameExists(string newName) => false;

        /// <summary>
        /// Gives the card's delegate argument the name in the text box. On a refused name the box gets the old name
        /// back and the message is shown; returns whether the argument has the box's name.
        /// </summary>
        protected bool TryRenameDelegateInArgumentHandler(TextBox textBox, ModelItem modelItem)
        {
            var nameProperty = modelItem?.Properties.Find("Body")?.Value?.Properties.Find("Argument")?.Value?.Properties.Find("Name");
            if (nameProperty == null)
                return false;

            var oldName = nameProperty.ComputedValue as string;
            var newName = textBox.Text?.Trim();
            if (newName == oldName)
                return true;

            var error = GetVariableNameError(modelItem, newName);
            if (error != null)
            {
                textBox.Text = oldName;
                MessageBox.Show(error);
                return false;
            }

            nameProperty.SetValue(newName);
            return true;
        }

        /// <summary>Why the card behind the model item can't take the name; null where it can.</summary>
        internal string GetVariableNameError(ModelItem card, string newName)
        {
            if (string.IsNullOrEmpty(newName) || !CodeGenerator.IsValidLanguageIndependentIdentifier(newName))
                return GetInvalidVariableNameErrorMessage(newName);
            var ownArgument = card.Properties.Find("Body")?.Value?.Properties.Find("Argument")?.Value;
            // Names are compared as Visual Basic does, without regard to case.
            if (ParentNames(card).Contains(newName, StringComparer.OrdinalIgnoreCase))
                return GetDuplicateVariableNameInParentsErrorMessage(newName);
            if (ChildNames(card, ownArgument).Contains(newName, StringComparer.OrdinalIgnoreCase))
                return GetDuplicateVariableNameInChildrenErrorMessage(newName);
            if (VariableNameExists(newName))
                return GetDuplicateVariableNameErrorMessage(newName);
            return null;
        }

        private static IEnumerable<string> ParentNames(ModelItem card)
        {
            for (var parent = card.Parent; parent != null; parent = parent.Parent)
            {
                foreach (var name in DeclaredNames(parent, null))
                    yield return name;
            }
        }

        private static IEnumerable<string> ChildNames(ModelItem card, ModelItem ownArgument)
        {
            var visited = new HashSet<ModelItem>();
            var pending = new Stack<ModelItem>();
            pending.Push(card);
            while (pending.Count > 0)
            {
                var item = pending.Pop();
                if (!visited.Add(item))
                    continue;
                if (item != card)
                {
                    foreach (var name in DeclaredNames(item, ownArgument))
                        yield return name;
                }
                foreach (var child in Children(item))
                    pending.Push(child);
            }
        }

        /// <summary>The variables an item declares and the delegate arguments of its delegates.</summary>
        private static IEnumerable<string> DeclaredNames(ModelItem item, ModelItem ownArgument)
        {
            var variables = item.Properties.Find("Variables");
            if (variables?.Collection != null)
            {
                foreach (var variable in variables.Collection)
                    yield return variable.Properties.Find("Name")?.ComputedValue as string;
            }
            foreach (var property in item.Properties)
            {
                var value = property.Value;
                if (value == null || !typeof(ActivityDelegate).IsAssignableFrom(value.ItemType))
                    continue;
                foreach (var argument in value.Properties.Select(p => p.Value))
                {
                    if (argument != null && argument != ownArgument && typeof(DelegateArgument).IsAssignableFrom(argument.ItemType))
                        yield return argument.Properties.Find("Name")?.ComputedValue as string;
                }
            }
        }

        private static IEnumerable<ModelItem> Children(ModelItem item)
        {
            foreach (var property in item.Properties)
            {
                if (property.Value == null)
                    continue;
                if (property.Collection != null)
                {
                    foreach (var element in property.Collection)
                        yield return element;
                }
                else if (typeof(Activity).IsAssignableFrom(property.Value.ItemType)
                    || typeof(ActivityDelegate).IsAssignableFrom(property.Value.ItemType))
                {
                    yield return property.Value;
                }
            }
        }
    }
}
