using System;

namespace UiPath.CodeGenerator.Annotations.GeneratorSettings
{
    /// <summary>
    /// The generated C++ constructor sets member <see cref="MemberName"/> to <see cref="Value"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CppConstructorValueAttribute : Attribute
    {
        public CppConstructorValueAttribute(string memberName, object value)
        {
            MemberName = memberName;
            Value = value;
        }

        public string MemberName { get; }
        public object Value { get; }
    }

    /// <summary>
    /// In the generated code of <see cref="Language"/> the type or member is written as <see cref="TypeName"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public class TypeMappingAttribute : Attribute
    {
        public TypeMappingAttribute(GenLanguage language, string typeName)
        {
            Language = language;
            TypeName = typeName;
        }

        public GenLanguage Language { get; }
        public string TypeName { get; }
    }

    /// <summary>
    /// The enum's values are generated with <see cref="Prefix"/> in C++ and <see cref="IdlPrefix"/> in the IDL.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class PrefixAttribute : Attribute
    {
        public PrefixAttribute(string prefix, string idlPrefix)
        {
            Prefix = prefix;
            IdlPrefix = idlPrefix;
        }

        public string Prefix { get; }
        public string IdlPrefix { get; }
    }

    /// <summary>
    /// A C++ conversion from the interop enum named with <see cref="InteropPrefix"/> is generated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class CppAddConversionFromInteropAttribute : Attribute
    {
        public CppAddConversionFromInteropAttribute(string interopPrefix)
        {
            InteropPrefix = interopPrefix;
        }

        public string InteropPrefix { get; }
    }

    /// <summary>
    /// The generated value-to-string function leaves out the value named <see cref="ValueName"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = true)]
    public class SkipValueToStringAttribute : Attribute
    {
        public SkipValueToStringAttribute(string valueName)
        {
            ValueName = valueName;
        }

        public string ValueName { get; }
    }

    /// <summary>
    /// Nothing is generated for the type: it only names a type that exists on the other side.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct)]
    public class GeneratorIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// The generated C++ type gets an archive serializer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CppAddArchiveSerializerAttribute : Attribute
    {
    }

    /// <summary>
    /// The generated C++ type gets a JSON object serializer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CppAddJsonObjectSerializerAttribute : Attribute
    {
    }

    /// <summary>
    /// <see cref="Body"/> is written as is into the generated C++ class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CppAdditionalClassBodyAttribute : Attribute
    {
        public CppAdditionalClassBodyAttribute(string body)
        {
            Body = body;
        }

        public string Body { get; }
    }

    /// <summary>
    /// The generated constructor leaves the member uninitialised.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SkipMemberConstructorInitAttribute : Attribute
    {
    }

    /// <summary>
    /// The type is generated as a COM class of the driver with these interface and class ids.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DriverComClassAttribute : Attribute
    {
        public string InterfaceGuid { get; set; }
        public string CoClassGuid { get; set; }
    }
}
