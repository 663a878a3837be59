/*
 * Contract for asking the user whether an agreement is accepted.
 */
namespace UiPath.CV.Activities.Design.Services
{
    public interface IUserAgreementService
    {
        bool IsAccepted();
    }
}
