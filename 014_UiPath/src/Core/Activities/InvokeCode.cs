using System;
using System.Activities;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Runs Visual Basic code: the code is the body of Sub Run inside a module, whose parameters are the activity's
    /// arguments (in arguments by value, out and in/out arguments by reference, written back after the run).
    /// </summary>
    public class InvokeCode : CodeActivity
    {
        /// <summary>The namespaces that the code sees.</summary>
        static readonly string[] DefaultImports = { "System", "System.Collections", "System.Collections.Generic", "System.Data", "System.IO", "System.Linq", "System.Text" };

        [RequiredArgument]
        [Category("Input")]
        public string Code { get; set; }

        [Category("Input")]
        public Dictionary<string, Argument> Arguments { get; set; } = new Dictionary<string, Argument>();

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            foreach (var pair in Arguments ?? new Dictionary<string, Argument>())
            {
                var runtimeArgument = new RuntimeArgument(pair.Key, pair.Value.ArgumentType, pair.Value.Direction);
                metadata.Bind(pair.Value, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }
        }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var arguments = (Arguments ?? new Dictionary<string, Argument>()).ToList();
                var signature = arguments.Select(a => new Tuple<string, Type, ArgumentDirection>(a.Key, a.Value.ArgumentType, a.Value.Direction)).ToList();
                var source = GetImports(DefaultImports) + "Module UiPathCodeRunner\r\nSub Run(" + GetVbNetArguments(signature) + ")\r\n" + Code + "\r\nEnd Sub\r\nEnd Module";
                var run = Compile(source, signature.Select(a => a.Item2));
                var values = arguments.Select(a => a.Value.Direction == ArgumentDirection.Out ? null : a.Value.Get(context)).ToArray();
                try
                {
                    run.Invoke(null, values);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    throw e.InnerException;
                }
                for (var i = 0; i < arguments.Count; i++)
                {
                    if (arguments[i].Value.Direction != ArgumentDirection.In)
                    {
                        arguments[i].Value.Set(context, values[i]);
                    }
                }
            }
            catch
            {
                if (ContinueOnError.Get(context))
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>One "Imports X" line per namespace.</summary>
        public static string GetImports(string[] imports)
        {
            return string.Concat((imports ?? new string[0]).Select(i => "Imports " + i + "\r\n"));
        }

        /// <summary>The parameter list of Sub Run: "ByVal name As Type" for in arguments, ByRef for the others.</summary>
        public static string GetVbNetArguments(List<Tuple<string, Type, ArgumentDirection>> arguments)
        {
            using (var provider = new VBCodeProvider())
            {
                return string.Join(", ", arguments.Select(a =>
                    (a.Item3 == ArgumentDirection.In ? "ByVal " : "ByRef ") + a.Item1 + " As " + provider.GetTypeOutput(new CodeTypeReference(a.Item2))));
            }
        }

        static MethodInfo Compile(string source, IEnumerable<Type> argumentTypes)
        {
            var parameters = new CompilerParameters { GenerateInMemory = true };
            var references = new[] { typeof(object), typeof(Uri), typeof(Enumerable), typeof(System.Data.DataTable), typeof(System.Xml.XmlDocument) }
                .Concat(argumentTypes).Select(t => t.Assembly.Location).Distinct();
            parameters.ReferencedAssemblies.AddRange(references.ToArray());
            using (var provider = new VBCodeProvider())
            {
                var results = provider.CompileAssemblyFromSource(parameters, source);
                var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
                if (errors.Count > 0)
                {
                    throw new ArgumentException("The code does not compile: " + string.Join("; ", errors.Select(e => "line " + e.Line + ": " + e.ErrorText)));
                }
                return results.CompiledAssembly.GetType("UiPathCodeRunner").GetMethod("Run", BindingFlags.Public | BindingFlags.Static);
            }
        }
    }
}
