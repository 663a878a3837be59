/*
 * Identifies a slide element; the client's Replace and Insert calls address shapes by this Id.
 */
namespace UiPath.Presentations.Activities.Design.Client.Contracts
{
	public interface IPowerPointElement
	{
		int Id { get; }
	}
}
