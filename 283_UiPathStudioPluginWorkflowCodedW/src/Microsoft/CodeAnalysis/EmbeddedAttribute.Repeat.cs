/*
 * Declares an empty, sealed, internal attribute named EmbeddedAttribute in the
 * Microsoft.CodeAnalysis namespace.
 */
using System;

namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : Attribute { }
