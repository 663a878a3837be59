/*
 * Recursively visits every node of a binary tree, calling the action in node, left, right order
 * for pre-order and left, node, right order for in-order. A null subtree ends each branch, so
 * recursion depth equals tree height.
 */
using System;

namespace UiPath.TorvaVio.BusinessRules.Trees
{
    public static class WalkTree
    {
        public static void PreOrder<T, U>(this IBinaryTree<T, U> tree, Action<IBinaryTree<T, U>> action)
            where T : IBinaryTree<T, U>
        {
            if (tree == null)
            {
                return;
            }

            action(tree);
            PreOrder(tree.Left, action);
            PreOrder(tree.Right, action);
        }

        public static void InOrder<T, U>(this IBinaryTree<T, U> tree, Action<IBinaryTree<T, U>> action)
            where T : IBinaryTree<T, U>
        {
            if (tree == null)
            {
                return;
            }

            InOrder(tree.Left, action);
            action(tree);
            InOrder(tree.Right, action);
        }
    }
}
