/*
 * Defines the string IDs that key the regex builder's operation and quantifier lookup tables. Also
 * defines a view model that holds an expression editor's owner activity, expression model item,
 * expected type, hint text and a location flag. Each setter goes through SetIfChanged, which
 * stores the value and raises PropertyChanged only when the value differs, so bound views refresh
 * only on real changes.
 */
using System;
using System.ComponentModel;
using System.Activities.Presentation.Model;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace UiPath.Core.Activities.Design.ViewModels
{
    /// <summary>
    /// Each ID is a dictionary key in RegExPartInfo, RegExQuantifier and RegExPart. The values must
    /// stay distinct within one dictionary, because a repeated key makes that dictionary's
    /// collection initializer throw when its type is first used.
    /// </summary>
    public class  Constants
    {
        public const string HelpPageURL = "https://docs.example/regex-builder-wizard";

        public const string Literal = "LIT";

        public const string Digit = "DIG";

        public const string OneOf = "ONEOF";

        public const string NotOneOf = "NONEOF";

        public const string Anything = "ANYTHING";

        public const string AnyWordCharacter = "ANYWCHAR";

        public const string Whitespace = "WHITESP";

        public const string StartsWith = "ST";

        public const string EndsWith = "END";

        /// <summary>
        /// AdvancedSep and TemplatesSep are separator entries: the tables give them a dashed
        /// display name and empty explanation, example and sample text.
        /// </summary>
        public const string AdvancedSep = "ASEP";

        public const string Advanced = "ADV";

        public const string TemplatesSep = "TSEP";

        public const string Email = "EMAIL";

        public const string Url = "URL";

        public const string USDate = "USDATE";

        public const string USPhone = "USPHONE";

        /// <summary>
        /// Any is a quantifier ID and is separate from the Anything operation ID; each lives in a
        /// different table.
        /// </summary>
        public const string Any = "ANY";

        public const string AtLeastOne = "OOM";

        public const string ZeroOrOne = "ZOO";

        public const string Exactly = "EXT";

        public const string BetweenXAndY = "BXYT";
    }

    public class ExpressionEditorViewModel : INotifyPropertyChanged
    {
        private ModelItem _ownerActivity;
        private ModelItem _expression;
        private Type _expressionType;
        private string _hintText;
        private bool _useLocationProperty;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ModelItem OwnerActivity
        {
            get { return _ownerActivity; }
            set
            {
                SetIfChanged(value, ref _ownerActivity);
            }
        }

        public ModelItem Expression
        {
            get { return _expression; }
            set
            {
                SetIfChanged(value, ref _expression);
            }
        }

        public Type ExpressionType
        {
            get { return _expressionType; }
            set
            {
                SetIfChanged(value, ref _expressionType);
            }
        }

        public string HintText
        {
            get { return _hintText; }
            set
            {
                SetIfChanged(value, ref _hintText);
            }
        }

        public bool UseLocationProperty
        {
            get { return _useLocationProperty; }
            set
            {
                SetIfChanged(value, ref _useLocationProperty);
            }
        }

        /// <summary>
        /// Compares the values with the default equality comparer for T, writes the field and
        /// notifies only when they differ, and returns whether anything changed. The reported name
        /// comes from CallerMemberName, so it is correct only when this is called directly from a
        /// property setter; called from any other method, it reports that method's name.
        /// </summary>
        private bool SetIfChanged<T>(T newValue, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
