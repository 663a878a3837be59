/*
 * Describes one suggestion entry for the expression assistant: caption, symbol with its type and
 * category, the card and variable model items it came from, the property names it links to, and a
 * scope depth. Equality and hashing cover every field except IconBrushUri, so two entries that
 * differ only in icon are equal and hash alike. ShouldDisplayForDistanceToLinkedProperty filters
 * entries by how far the current position is from the linked property.
 */
using System;
using System.Activities.Presentation.Model;

using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public sealed class ExpressionAssistant : IEquatable<ExpressionAssistant>
{
    public string Caption { get; }
    public string Symbol { get; }
    public Type SymbolType { get; }
    public string Category { get; }
    /// <summary>
    /// The only settable property, and left out of Equals and GetHashCode, so changing it after an
    /// entry is placed in a hashed collection does not move it.
    /// </summary>
    public string IconBrushUri { get; set; }
    public string LinkPropertyName { get; }
    public string LinkProperty2Name { get; }
    public ModelItem SourceCard { get; }
    public ModelItem SourceVariable { get; }
    public int ScopeDepth { get; }

    public ExpressionAssistant(
        string caption,
        string symbol,
        Type symbolType,
        string category,
        ModelItem sourceCard,
        ModelItem sourceVariable,
        string linkPropertyName,
        string linkProperty2Name = null,
        int scopeDepth = 1,
        string iconBrushUri = null)
    {
        Caption = caption;
        Symbol = symbol;
        SymbolType = symbolType;
        Category = category;
        SourceCard = sourceCard;
        SourceVariable = sourceVariable;
        LinkPropertyName = linkPropertyName;
        LinkProperty2Name = linkProperty2Name;
        ScopeDepth = scopeDepth;
        IconBrushUri = iconBrushUri;
    }

    public Type GetSourceVariableType()
    {
        // Returns null when the entry has no source variable.
        return SourceVariable?.GetVariableType();
    }

    public string GetSourceVariableName()
    {
        // Reads the computed value of the variable's "Name" property as text; a null at any step
        // yields null.
        return SourceVariable?.Properties["Name"]?.ComputedValue?.ToString();
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (!(obj is ExpressionAssistant expressionAssistant))
        {
            return false;
        }

        return Equals(expressionAssistant);
    }

    public override int GetHashCode()
    {
        // Unchecked lets the multiply-and-xor fold wrap on overflow instead of throwing; a null
        // field contributes 0.
        unchecked
        {
            var hashCode = Caption?.GetHashCode() ?? 0;
            hashCode = hashCode * 397 ^ (Symbol?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (SymbolType?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (Category?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (LinkPropertyName?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (LinkProperty2Name?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (SourceCard?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (SourceVariable?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ ScopeDepth.GetHashCode();
            return hashCode;
        }
    }

    public bool Equals(ExpressionAssistant other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        var captionEquals = string.Equals(Caption, other.Caption);
        var symbolEquals = string.Equals(Symbol, other.Symbol);
        var symbolTypeEquals = SymbolType == other.SymbolType;
        var categoryEquals = string.Equals(Category, other.Category);
        var linkPropertyNameEquals = string.Equals(LinkPropertyName, other.LinkPropertyName);
        var linkProperty2NameEquals = string.Equals(LinkProperty2Name, other.LinkProperty2Name);
        // Model items are compared with object.Equals, matching the GetHashCode calls used for
        // them in the hash.
        var sourceCardEquals = Equals(SourceCard, other.SourceCard);
        var sourceVariableEquals = Equals(SourceVariable, other.SourceVariable);
        var scopeDepthEquals = Equals(ScopeDepth, other.ScopeDepth);

        return captionEquals && symbolEquals && symbolTypeEquals && categoryEquals && linkPropertyNameEquals && linkProperty2NameEquals && sourceCardEquals && sourceVariableEquals && scopeDepthEquals;
    }

    public bool ShouldDisplayForDistanceToLinkedProperty(int currentDistance)
    {
        // Example: ScopeDepth 1 shows at distance 1 or more and hides at 0; ScopeDepth 3 needs a
        // distance of at least 3.
        return ScopeDepth <= currentDistance;
    }
}
