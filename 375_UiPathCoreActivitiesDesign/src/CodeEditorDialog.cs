/*
 * Sets up a VB code editor dialog for an activity: the editor gets a VB language that carries the
 * designer's assembly references and completion service. The text is wrapped in a hidden header
 * and footer, so the user's code compiles as the body of a Run method whose parameters mirror the
 * activity's Arguments. When the dialog closes with OK, the edited text is written back to the
 * activity's Code property.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation;
using ActiproSoftware.Text.Languages.VB.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for CodeEditorDialog.xaml
    /// </summary>
    public partial class CodeEditorDialog
    {
        public CodeEditorDialog(ModelItem ownerActivity)
        {
            this.ModelItem = ownerActivity;
            this.Context = ownerActivity.GetEditingContext();

            InitializeComponent();

            // Copies the references into a separate project assembly, so registering it with this
            // editor's language leaves the shared service instance alone.
            var pa = GetClonedProjectAssembly(this.Context.Services.GetService<IProjectAssembly>());

            var language = new VBSyntaxLanguage();

            language.RegisterProjectAssembly(pa);

            TextBoxEditor.Document.Language = language;

            var completionProvider = this.Context.Services.GetService<VBCompletionProvider>();

            TextBoxEditor.Document.Language.RegisterService(completionProvider);

            // Null when the activity has no Arguments property or its value is not a
            // Dictionary<string, Argument>.
            var _arguments = ModelItem.Properties["Arguments"]?.ComputedValue as Dictionary<string, Argument>;
            var _imports = Context.Services.GetService<ImmutableHashSet<string>>().ToArray();

            var headerText = CodeEditorDialog.GetCodeHeader(_arguments, _imports);
            var footerText = CodeEditorDialog.GetCodeFooter();

            // Header and footer surround the editable text: imports, "Module UiPathCodeRunner" and
            // "Sub Run(...)" above the user's code, "End Sub" and "End Module" below it.
            TextBoxEditor.Document.SetHeaderAndFooterText(headerText, footerText);
        }

        protected override void OnWorkflowElementDialogClosed(bool? dialogResult)
        {
            // Only an explicit OK (true) saves; cancel or a null result leaves Code unchanged.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var body = TextBoxEditor.Text;

                ModelItem.Properties["Code"].ComputedValue = body;
            }
        }

        static IProjectAssembly GetClonedProjectAssembly(IProjectAssembly projeAssembly)
        {
            // Locks the source assembly while its reference list is enumerated and copied.
            lock (projeAssembly)
            {
                var pa = new VBProjectAssembly("ExpressionEditor");

                foreach (var assemblyReference in projeAssembly.AssemblyReferences)
                {
                    pa.AssemblyReferences.Add(assemblyReference);
                }

                return pa;
            }
        }

        public static string GetCodeHeader(Dictionary<string, Argument> args, string[] imports)
        {
            // Each argument becomes a (name, type, direction) tuple, which InvokeCode turns into
            // the VB parameter list.
            var arguments = args.Select(a => new Tuple<string, Type, ArgumentDirection>(a.Key, a.Value.ArgumentType, a.Value.Direction)).ToList();

            var importsLine = InvokeCode.GetImports(imports);
            var argumentsLine = InvokeCode.GetVbNetArguments(arguments);

            return $@"{importsLine}Module UiPathCodeRunner
Sub Run({argumentsLine})
";
        }

        public static string GetCodeFooter()
        {
            return @"
End Sub
 End Module";
        }


    }
}
