using System;
using System.Collections.Generic;

namespace UiPath.CodeGenerator.Annotations.Common
{
    /// <summary>
    /// Per source file: where the types of the file are generated for each language. A language
    /// left null gets no output.
    /// </summary>
    public abstract class FileCodeGenSettingsBase
    {
        public virtual CppSettings Cpp => null;
        public virtual TypeScriptSettings TypeScript => null;
        public virtual TypeScriptOldSettings TypeScriptOld => null;
    }

    public class CppSettings
    {
        public CppSettings(string outputPath)
        {
            OutputPath = outputPath;
        }

        public string OutputPath { get; }
        public string IncludeStatements { get; set; } = string.Empty;
        public string ExtraNamespaceCode { get; set; } = string.Empty;
        public bool AddArchiveOperatorForAllTypes { get; set; }
        public Dictionary<Type, string> CustomTypeMappings { get; set; } = new Dictionary<Type, string>();
    }

    public class TypeScriptSettings
    {
        public TypeScriptSettings(string outputPath)
        {
            OutputPath = outputPath;
        }

        public string OutputPath { get; }
        public string ImportStatements { get; set; } = string.Empty;
    }

    public class TypeScriptOldSettings
    {
        public TypeScriptOldSettings(string outputPath)
        {
            OutputPath = outputPath;
        }

        public string OutputPath { get; }
    }
}
