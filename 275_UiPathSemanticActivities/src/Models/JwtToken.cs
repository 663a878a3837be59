using System.IdentityModel.Tokens.Jwt;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A signed token read from its encoded text (as the sign-in's id token comes); its claims are read with the
/// payload extensions of JwtSecurityToken.
/// </summary>
internal class JwtToken : JwtSecurityToken
{
    public JwtToken(string jwtEncodedString)
        : base(jwtEncodedString)
    {
    }
}
