/*
 * Models one node of the captured objects tree (an app, a screen or an element), holding its
 * editable fields and its parent and child links. Child edits go through AddChild, ReplaceChild
 * and RemoveChild, which keep each child's Parent in step with the Children list, and AcceptsChild
 * decides which node types may sit under which. Validation rules exist only once Type has been
 * set, because its setter installs them. Name and TaxonomyType raise their own events on change,
 * so a view model can update the display name and the icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.ViewModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels
{
    public class CapturedObjectNode : NotifyDataErrorInfoImpl, ITreeModel<CapturedObjectNode>
    {
        internal List<CapturedObjectNode> Children { get; set; } = new List<CapturedObjectNode>();

        /// <summary>
        /// A node with no Reference counts as new; this value is passed along each time the
        /// validation rules are added.
        /// </summary>
        public bool IsNew => Reference == null;
        public string Id { get; set; }
        public string Name {
            get => _name;
            set {
                if (SetIfChanged(value, ref _name))
                {
                    NameChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler NameChanged;

        public string Reference { get; set; }


        public string Type {
            get => _type;
            set {
                SetIfChanged(value, ref _type);
                // Element nodes take their type name as the first taxonomy type, which the element
                // icon is chosen from.
                if (Type == "Element")
                    TaxonomyType = _type;

                // Runs on every assignment, even when the value did not change.
                AddValidationRules();
            }
        }

        public string TaxonomyType {
            get => _taxonomyType;
            set {
                if (SetIfChanged(value, ref _taxonomyType))
                {
                    TaxonomyTypeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler TaxonomyTypeChanged;
        public List<ObjectTypeViewModel> TaxonomyTypes { get; }

        public string ApplicationVersion {
            get => _applicationVersion;
            set {
                SetIfChanged(value, ref _applicationVersion);
            }
        }

        public string Description { get; set; }
        public object Data { get; set; }
        public CapturedObjectNode Parent { get; private set; }

        public CapturedObjectNode(IObjectBrowserWorkflowService browserService)
        {
            _source = browserService.GetLocalSource();
            // Name clashes are checked through the browser service against the local source
            // captured just above, given the name and a parent reference.
            _validFact = new ValidationRuleFactory((source, name, parentRef) => browserService.NameExists(_source, name, parentRef), _source);
            TaxonomyTypes = browserService.GetTaxonomyTypes().Select(a => new ObjectTypeViewModel(a)).ToList();
        }

        public void AddChild(CapturedObjectNode child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public void ClearChildren()
        {
            Children.Clear();
        }

        /// <summary>
        /// Returns the live Children list; the refresh flag is not used.
        /// </summary>
        public IReadOnlyCollection<CapturedObjectNode> GetChildren(bool refresh = false)
        {
            return Children;
        }

        /// <summary>
        /// The old child is detached only if it still points here; if it is not in the list, the
        /// new child is neither attached nor inserted.
        /// </summary>
        public void ReplaceChild(CapturedObjectNode oldChild, CapturedObjectNode newChild)
        {
            if (oldChild.Parent == this)
            {
                oldChild.Parent = null;
            }
            int index = Children.IndexOf(oldChild);

            if (index >= 0)
            {
                newChild.Parent = this;
                Children[index] = newChild;
            }
        }

        public void RemoveChild(CapturedObjectNode child)
        {
            if (child.Parent == this)
            {
                child.Parent = null;
            }
            Children.Remove(child);
        }

        /// <summary>
        /// An App takes Screens and a Screen takes Elements; any other pairing is refused. A node
        /// is also refused when this node is the node itself or already one of its ancestors. For
        /// example, App A asked to accept its own Screen S returns false because S.Parent is A.
        /// </summary>
        public virtual bool AcceptsChild(CapturedObjectNode model)
        {
            if (IsParent(model, this))
                return false;

            switch (Type)
            {
                case "App":
                    return model.Type == "Screen";

                case "Screen":
                    return model.Type == "Element";

                default:
                    return false;
            }
        }

        /// <summary>
        /// Walks up from node through Parent links and reports whether parent is reached, counting
        /// node itself.
        /// </summary>
        private bool IsParent(CapturedObjectNode node, CapturedObjectNode parent)
        {
            if (node == null)
                return false;

            if (node == parent)
                return true;

            return IsParent(node.Parent, parent);
        }

        public void SyncItem(CapturedObjectNode otherItem)
        {
        }

        /// <summary>
        /// Supplies the current Name and ApplicationVersion values, keyed by property name, to the
        /// validation base class.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues() => new Dictionary<string, object> {{ nameof(Name), Name }, { nameof(ApplicationVersion), ApplicationVersion } };

        private void AddValidationRules()
        {
            // Name rules apply to every node type; the version rules are added only for App nodes.
            AddRule(_validFact.GetObjectNameLengthRule(nameof(Name), LocalizationResources.Resources.ObjectNameLengthValidationMessage_ApplicationName), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(Name), LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_ApplicationName), new[] { nameof(Name) }, IsNew);
            if (Type == "App")
            {
                AddRule(_validFact.GetObjectNameLengthRule(nameof(ApplicationVersion), LocalizationResources.Resources.ObjectNameLengthValidationMessage_ApplicationVersion), new[] { nameof(ApplicationVersion) }, IsNew);
                AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(ApplicationVersion), LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_ApplicationVersion), new[] { nameof(ApplicationVersion) }, IsNew);
            }
        }

        readonly ValidationRuleFactory _validFact;
        readonly LibrarySourceModel _source;
        string _name;
        string _applicationVersion;
        string _type;
        string _taxonomyType;
    }
}
