// Stand-in for the studio contracts' cloning interface (part 037's breakpoints implement it).
namespace UiPath.Studio.Contracts.Interfaces
{
    public interface ICloneable<T>
    {
        T Clone();
    }
}
