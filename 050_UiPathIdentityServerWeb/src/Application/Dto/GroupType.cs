/*
 * Group kinds, each with a Description attribute holding readable text.
 */
using System.ComponentModel;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    public enum GroupType
    {
        [Description("Built-in group.")]
        BuiltIn,
        [Description("Custom group.")]
        Custom
    }
}
