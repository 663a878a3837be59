/*
 * Binary tree node typed by itself: left and right children plus a value.
 */
namespace UiPath.TorvaVio.BusinessRules.Trees
{
    public interface IBinaryTree<T, U>
        where T: IBinaryTree<T,U>
    {
        T Left { get; }
        T Right { get; }
        U Value { get; }
    }
}
