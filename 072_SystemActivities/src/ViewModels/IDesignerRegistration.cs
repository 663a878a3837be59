/*
 * Obsolete registration contract with a single Register method; the attribute points to
 * IRegisterWorkflowDesignApi.
 */
namespace System.Activities.ViewModels;

[Obsolete("use IRegisterWorkflowDesignApi")]
public interface IDesignerRegistration
{
    void Register();
}
