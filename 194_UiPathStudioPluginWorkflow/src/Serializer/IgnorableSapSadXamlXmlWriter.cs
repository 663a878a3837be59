/*
 * Marks the root element's designer and debugger namespace declarations as ignorable, using the
 * markup-compatibility Ignorable attribute. While no object has been started, WriteNamespace
 * records every declared prefix and also collects the prefixes whose URI is one of the three that
 * ShouldIgnoreNamespace accepts. When the root object starts, the writer declares an mc namespace
 * under a prefix that does not clash with any recorded prefix. It then writes an Ignorable member
 * that lists the collected prefixes. Depth counting across the start, get and end object calls
 * keeps this work limited to the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xaml;

namespace UiPath.Studio.Plugin.Workflow.Serializer
{
    internal class IgnorableSapSadXamlXmlWriter : XamlXmlWriter
    {
        /// <summary>
        /// Number of objects currently open; zero means the root has not started yet or every
        /// object is closed again.
        /// </summary>
        private int _currentDepth;
        private HashSet<string> _namespacesPrefixes;
        private HashSet<string> _ignorableNamespacesPrefixes;

        public IgnorableSapSadXamlXmlWriter(TextWriter writer, XamlSchemaContext schemaContext)
            : base(writer, schemaContext)
        {
            _namespacesPrefixes = new HashSet<string>();
            _ignorableNamespacesPrefixes = new HashSet<string>();
        }

        public override void WriteNamespace(NamespaceDeclaration namespaceDeclaration)
        {
            // Only declarations made before the root object starts are recorded, because those are
            // the ones written onto the root element.
            if (_currentDepth == 0)
            {
                _namespacesPrefixes.Add(namespaceDeclaration.Prefix);
                
                if (Namespaces.ShouldIgnoreNamespace(namespaceDeclaration.Namespace))
                {
                    _ignorableNamespacesPrefixes.Add(namespaceDeclaration.Prefix);
                }
            }

            base.WriteNamespace(namespaceDeclaration);
        }

        public override void WriteStartObject(XamlType type)
        {
            // The mc declaration has to go out before base.WriteStartObject so that it is attached
            // to the root element together with the other pending declarations.
            if (_currentDepth == 0 && _ignorableNamespacesPrefixes.Count > 0)
            {
                WriteNamespace(Namespaces.GetMcNamespaceDeclaration(_namespacesPrefixes));
            }
            
            base.WriteStartObject(type);

            if (_currentDepth == 0 && _ignorableNamespacesPrefixes.Count > 0)
            {
                // Writing the member right after the start makes it the root's first member; for
                // example, the collected prefixes "sap" and "sap2010" produce the value "sap
                // sap2010".
                WriteStartMember(Namespaces.IgnorableXamlDirective);
                WriteValue(string.Join(" ", _ignorableNamespacesPrefixes));
                WriteEndMember();

                // Clearing the set stops a second Ignorable member from being written if the depth
                // later returns to zero.
                _ignorableNamespacesPrefixes.Clear();
            }
            
            _currentDepth++;
        }

        public override void WriteEndObject()
        {
            _currentDepth--;
            base.WriteEndObject();
        }

        /// <summary>
        /// A get-object scope is closed by WriteEndObject, which decrements the depth, so the depth
        /// must also be incremented here to stay balanced.
        /// </summary>
        public override void WriteGetObject()
        {
            _currentDepth++;
            base.WriteGetObject();
        }
    }

    internal static class Namespaces
    {
        private const string Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        private const string Design = "http://schemas.microsoft.com/netfx/2009/xaml/activities/presentation";
        private const string Design2010 = "http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation";
        private const string DebugSymbol = "http://schemas.microsoft.com/netfx/2010/xaml/activities/debugger";
        private const string McPrefix = "mc";
        private const string IgnorableXamlDirectiveName = "Ignorable";
        
        public static readonly XamlDirective IgnorableXamlDirective =
            new XamlDirective(Mc, IgnorableXamlDirectiveName);

        public static bool ShouldIgnoreNamespace(string ns) => ns == Design2010 || ns == DebugSymbol || ns == Design;

        public static NamespaceDeclaration GetMcNamespaceDeclaration(HashSet<string> prefixes)
        {
            var prefix = GenerateMcPrefix(prefixes);

            return new NamespaceDeclaration(Mc, prefix);
        }

        /// <summary>
        /// If "mc" is already taken, a GUID with its hyphens removed is appended, which gives "mc"
        /// followed by 32 hex digits.
        /// </summary>
        private static string GenerateMcPrefix(HashSet<string> prefixes)
        {
            if (prefixes.Contains(McPrefix))
            {
                return McPrefix + Guid.NewGuid().ToString().Replace("-", "");
            }

            return McPrefix;
        }
    }
    
}
