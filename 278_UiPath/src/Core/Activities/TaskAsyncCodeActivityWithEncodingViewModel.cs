/*
 * Design-time base for file text activities that adds a FileName path and an Encoding dropdown of
 * code pages. FileName updates are normalized before the base stores them. InitializeModel fills
 * the dropdown with "0" followed by the code page of every encoding that Encoding.GetEncodings
 * returns. Each option is labelled through the CodePages enum, using its DisplayName attribute or
 * else its member name.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Activities.System;
using UiPath.Activities.System.Encode;
using UiPath.Shared.Activities.Services;
using UiPath.Shared.Activities;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal abstract class TaskAsyncCodeActivityWithEncodingViewModel : TaskAsyncCodeActivityViewModel
    {
        protected TaskAsyncCodeActivityWithEncodingViewModel(IDesignServices services) : base(services)
        {
        }

        protected TaskAsyncCodeActivityWithEncodingViewModel()
        {
        }

        public DesignInArgument<string> Encoding { get; set; }

        public DesignInArgument<string> FileName { get; set; }

        private DataSource<string> _encodingDataSource;

        public override ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            // The normalization helper receives both names, so it can tell whether the update
            // targets FileName.
            value = LocalResourceHelper.GetNormalizedLocalPath(propertyName, nameof(FileName), value);
            return base.UpdateAsync(propertyName, value);
        }

        protected override void InitializeModel()
        {
           
            base.InitializeModel();

            Encoding.DataSource = _encodingDataSource;
            Encoding.Widget = new DefaultWidget { Type = "Dropdown", Metadata = new Dictionary<string, string>() };

            // "0" always heads the list, ahead of the platform's encodings.
            var list = new List<string> { 0.ToString() };
            // Code pages are stored as strings, because the dropdown's ids, labels and literal
            // arguments all work on strings.
            list.AddRange(global::System.Text.Encoding.GetEncodings().Select(e => e.CodePage.ToString()).ToList());

            _encodingDataSource.Data = list;
        }

        private void ConfigureEncodingDataSource()
        {
            _encodingDataSource = DataSourceBuilder<string>.WithId(s => s.ToString())
                .WithLabel(s => getCodePageName((CodePages)int.Parse(s)))
                .WithSingleItemConverter(
                    s => ArgumentFactoryHelper.CreateLiteralArgument(s),
                    s => s.TryGetInArgumentValue(out var val) ? val : null)
                .Build();
        }

        protected string getCodePageName(CodePages value)
        {
            try
            {
                // A number that CodePages does not define gives a null name, so GetField throws
                // and the catch returns an empty label.
                var name = typeof(CodePages).GetEnumName(value);
                var field = typeof(CodePages).GetField(name);
                var attribute = field?.GetCustomAttribute<DisplayNameAttribute>();
                return attribute?.DisplayName ?? name;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
