/*
 * Internal contract with two Release overloads, one of which takes an int delay.
 */
namespace UiPath.Shared
{
    internal interface IRefCountManager
    {
        void Release();
        void Release(int delay);
    }

}
