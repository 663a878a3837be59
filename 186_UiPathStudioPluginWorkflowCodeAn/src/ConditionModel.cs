/*
 * Models a flattened condition. ConditionCollection keeps ordered ConditionNode leaves and at most
 * one LogicalOperator that joins all of them. ConditionNode is an immutable left/right/operator
 * triple with value equality, and it also serves as its own equality comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

public sealed class ConditionCollection : IEnumerable<ConditionNode>
{
    private List<ConditionNode> Conditions { get; } = new();

    /// <summary>
    /// Stays null until a logical operator is set, as for a single condition.
    /// </summary>
    public LogicalOperator? Operator { get; set; }

    public ConditionCollection()
    {
    }

    public ConditionCollection(LogicalOperator op, List<ConditionNode> list)
    {
        Operator = op;
        // Copies the elements, so later changes to the caller's list do not reach this collection.
        foreach (var model in list)
        {
            Conditions.Add(model);
        }
    }

    public ConditionCollection(List<ConditionNode> list)
    {
        Operator = null;
        // Adopts the caller's list itself, unlike the other constructor, so changes made through
        // either reference are seen by both.
        Conditions = list;
    }

    public void Add(ConditionNode c)
    {
        Conditions.Add(c);
    }

    public int Count => Conditions.Count;

    public IEnumerator<ConditionNode> GetEnumerator()
    {
        return Conditions.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public ConditionNode this[int i]
    {
        get => Conditions[i];
    }
}

public sealed class ConditionNode : IEqualityComparer<ConditionNode>, IEqualityComparer
{
    public ConditionNode(string left, string right, Operator op)
    {
        Left = left;
        Right = right;
        Operator = op;
    }

    public string Left { get; }

    public string Right { get; }

    public Operator Operator { get; }

    #region IEqualityComparer

    /// <summary>
    /// Two nulls are equal and a null x is unequal; otherwise x.Equals(y) compares values and
    /// returns false for a null y.
    /// </summary>
    public bool Equals(ConditionNode x, ConditionNode y)
    {
        if (x == null && y == null)
        {
            return true;
        }

        if (x == null)
        {
            return false;
        }
        return x.Equals(y);
    }

    bool IEqualityComparer.Equals(object x, object y)
    {
        // A non-ConditionNode x gives false.
        return (x as ConditionNode)?.Equals(y) ?? false;
    }

    public int GetHashCode(ConditionNode obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }
        return obj.GetHashCode();
    }

    int IEqualityComparer.GetHashCode(object obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }
        // An object that is not a ConditionNode falls back to its own hash code.
        return (obj as ConditionNode)?.GetHashCode() ?? obj.GetHashCode();
    }

    #endregion
    #region object overrides
    public override bool Equals(object obj)
    {
        var ouri = obj as ConditionNode;
        if (ouri != null)
        {
            // Strings use ordinal ==, so case differences make nodes unequal.
            return this.Left == ouri.Left && this.Right == ouri.Right && this.Operator == ouri.Operator;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // unchecked lets the multiplications wrap instead of throwing OverflowException.
        unchecked
        {
            var hash = (int)2166136261;
            hash = (hash * 16777619) ^ Left?.GetHashCode() ?? 0;
            hash = (hash * 16777619) ^ Right?.GetHashCode() ?? 0;
            hash = (hash * 16777619) ^ Operator.GetHashCode();
            return hash;
        }

    }
    #endregion
}
