/*
 * Returns a sample value as an object.
 */
namespace System.Activities.ViewModels.Interfaces;
public interface ISampleValues
{
    object GetSampleValue();
}
