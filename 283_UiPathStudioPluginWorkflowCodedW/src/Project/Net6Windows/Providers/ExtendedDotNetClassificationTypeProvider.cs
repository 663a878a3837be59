/*
 * Supplies the classification types that C# highlighting uses for keywords, invoked method names,
 * class, interface, structure, parameter and identifier references, each in a plain and a
 * "WithDecoration" form. Every property creates and registers its type the first time it is read,
 * then returns the cached instance. Registration reads a color from the shared
 * ThemeAwareColorCache, falling back to ThemeAwareColorCache.DefaultIdentifierColor. The color and
 * the bold and dotted-line settings are fixed into the highlighting style registered on the base
 * provider's Registry. A decorated type looks up the same color key as its plain partner, so the
 * two differ only by the dotted line.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Implementation;
using ActiproSoftware.Windows.Controls.Rendering;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using System.CodeDom;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Providers
{
    /// <summary>
    /// Extends the .NET classification provider, adding lazily registered types with theme-aware
    /// colors.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class ExtendedDotNetClassificationTypeProvider : DotNetClassificationTypeProvider, IExtendedDotNetClassificationTypeProvider
    {
        /// <summary>
        /// Fields pair up as a plain type and a decorated type; each stays null until its property
        /// is first read.
        /// </summary>
        private IClassificationType? _keywordValue;
        private IClassificationType? _keywordValueWithDecorated;
        private IClassificationType? _methodNameInvocation;
        private IClassificationType? _methodNameInvocationDecorated;
        private IClassificationType? _classObjectReference;
        private IClassificationType? _classObjectReferenceDecorated;
        private IClassificationType? _interfaceObjectReference;
        private IClassificationType? _interfaceObjectReferenceDecorated;
        private IClassificationType? _structureObjectReference;
        private IClassificationType? _structureObjectReferenceDecorated;
        private IClassificationType? _parameterObjectReference;
        private IClassificationType? _parameterObjectReferenceDecorated;
        private IClassificationType? _identifierObjectReference;
        private IClassificationType? _identifierObjectReferenceDecorated;
        /// <summary>
        /// Colors are read from this cache only when a type is registered, once per type.
        /// </summary>
        private ThemeAwareColorCache _colorCache;

        /// <summary>
        /// The cache is stored without a null check; a null cache would fail on the first property
        /// read, inside Register.
        /// </summary>
        public ExtendedDotNetClassificationTypeProvider(ThemeAwareColorCache themeAwareColorCache)
        {
            _colorCache = themeAwareColorCache;
        }

        #region Properties

        public IClassificationType? KeywordControl
        {
            get
            {
                // The null check makes registration happen once: later reads return the stored
                // type without touching the Registry again.
                if (_keywordValue == null)
                    Register("KeywordControl", false, out _keywordValue);
                return _keywordValue;
            }
        }

        public IClassificationType? KeywordControlWithDecoration
        {
            get
            {
                // Example: on first read, "KeywordControlWithDecoration" is registered, but its
                // color is looked up under "KeywordControl". With no entry it gets
                // DefaultIdentifierColor, no bold, and a dotted line.
                if (_keywordValueWithDecorated == null)
                    Register("KeywordControlWithDecoration", "KeywordControl", true, out _keywordValueWithDecorated);
                return _keywordValueWithDecorated;
            }
        }

        public IClassificationType? UsedMethodName
        {
            get
            {
                // Invoked method names are the only keyword-or-reference group registered bold by
                // name; parameters are bold too, through the positional flag below.
                if (_methodNameInvocation == null)
                    Register("UsedMethodName", false, out _methodNameInvocation, isBold: true);
                return _methodNameInvocation;
            }
        }

        public IClassificationType? UsedMethodNameWithDecoration
        {
            get
            {
                // The trailing true sets isBold, so the decorated method-name type stays bold like
                // its plain partner.
                if (_methodNameInvocationDecorated == null)
                    Register("UsedMethodNameWithDecoration", "UsedMethodName", true, out _methodNameInvocationDecorated, true);
                return _methodNameInvocationDecorated;
            }
        }

        public IClassificationType? ClassObjectReference
        {
            get
            {
                if (_classObjectReference == null)
                    Register("ClassObjectReference", false, out _classObjectReference);
                return _classObjectReference;
            }
        }

        public IClassificationType? ClassObjectReferenceWithDecoration
        {
            get
            {
                if (_classObjectReferenceDecorated == null)
                    Register("ClassObjectReferenceWithDecoration", "ClassObjectReference", true, out _classObjectReferenceDecorated);
                return _classObjectReferenceDecorated;
            }
        }

        public IClassificationType? InterfaceObjectReference
        {
            get
            {
                if (_interfaceObjectReference == null)
                    Register("InterfaceObjectReference", false, out _interfaceObjectReference);
                return _interfaceObjectReference;
            }
        }

        public IClassificationType? InterfaceObjectReferenceWithDecoration
        {
            get
            {
                if (_interfaceObjectReferenceDecorated == null)
                    Register("InterfaceObjectReferenceWithDecoration", "InterfaceObjectReference", true, out _interfaceObjectReferenceDecorated);
                return _interfaceObjectReferenceDecorated;
            }
        }

        public IClassificationType? StructureObjectReference
        {
            get
            {
                if (_structureObjectReference == null)
                    Register("StructureObjectReference", false, out _structureObjectReference);
                return _structureObjectReference;
            }
        }

        public IClassificationType? StructureObjectReferenceWithDecoration
        {
            get
            {
                if (_structureObjectReferenceDecorated == null)
                    Register("StructureObjectReferenceWithDecoration", "StructureObjectReference", true, out _structureObjectReferenceDecorated);
                return _structureObjectReferenceDecorated;
            }
        }

        public IClassificationType? ParametersObjectReference
        {
            get
            {
                // The positional true is isBold, so parameter references render bold in both the
                // plain and decorated forms.
                if (_parameterObjectReference == null)
                    Register("ParametersObjectReference", false, out _parameterObjectReference, true);
                return _parameterObjectReference;
            }
        }

        public IClassificationType? ParametersObjectReferenceWithDecoration
        {
            get
            {
                if (_parameterObjectReferenceDecorated == null)
                    Register("ParametersObjectReferenceWithDecoration", "ParametersObjectReference", true, out _parameterObjectReferenceDecorated, true);
                return _parameterObjectReferenceDecorated;
            }
        }

        public IClassificationType? Identifier
        {
            get
            {
                if (_identifierObjectReference == null)
                    Register("Identifier", false, out _identifierObjectReference);
                return _identifierObjectReference;
            }
        }

        public IClassificationType? IdentifierWithDecoration
        {
            get
            {
                if (_identifierObjectReferenceDecorated == null)
                    Register("IdentifierWithDecoration", "Identifier", true, out _identifierObjectReferenceDecorated);
                return _identifierObjectReferenceDecorated;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Creates a classification type whose key and description are both identifier, and returns
        /// it through the out parameter. The color is looked up under the same identifier, and the
        /// style is registered on the inherited Registry.
        /// </summary>
        private void Register(string identifier, bool isDecorated, out IClassificationType? classificationType, bool isBold = false)
        {
            classificationType = new ClassificationType(identifier, identifier);

            // A missing cache entry does not fail; the type falls back to the default identifier
            // color.
            if (!_colorCache.TryGetColor(identifier, out Color color))
                color = ThemeAwareColorCache.DefaultIdentifierColor;

            // The background and italic settings are left null. isDecorated only switches the line
            // kind between Dot and None.
            this.Registry.Register(classificationType, new HighlightingStyle(color, null,
                                                  isBold, null, isDecorated ? LineKind.Dot : LineKind.None),
                false);
        }

        /// <summary>
        /// Same as the overload above, except the color comes from styleIdentifier, so a decorated
        /// type reuses its base type's color.
        /// </summary>
        private void Register(string identifier, string styleIdentifier, bool isDecorated, out IClassificationType? classificationType, bool isBold = false)
        {
            classificationType = new ClassificationType(identifier, identifier);

            // The lookup uses styleIdentifier, not identifier. For example,
            // "ClassObjectReferenceWithDecoration" takes the "ClassObjectReference" color.
            if (!_colorCache.TryGetColor(styleIdentifier, out Color color))
                color = ThemeAwareColorCache.DefaultIdentifierColor;

            this.Registry.Register(classificationType, new HighlightingStyle(color, null,
                                                  isBold, null, isDecorated ? LineKind.Dot : LineKind.None),
                false);
        }
        #endregion
    }
}
