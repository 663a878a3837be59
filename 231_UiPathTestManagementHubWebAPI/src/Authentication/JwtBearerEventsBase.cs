/*
 * Lets only the first bearer challenge in a request write a response. The first challenge marks
 * HttpContext.Items, and any later challenge, such as one from another scheme deriving from this
 * class, is marked handled and writes nothing.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class JwtBearerEventsBase : JwtBearerEvents
    {
        private const string JwtChallengeSet = nameof(JwtChallengeSet);

        public override Task Challenge(JwtBearerChallengeContext context)
        {
            if (context.HttpContext.Items.ContainsKey(JwtChallengeSet))
            {
                context.HandleResponse();
                return Task.CompletedTask;
            }
            else
            {
                context.HttpContext.Items.Add(JwtChallengeSet, "true");
                return base.Challenge(context);
            }
        }
    }
}
