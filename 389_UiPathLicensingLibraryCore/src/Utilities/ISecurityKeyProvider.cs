/*
 * Supplies the public key that SecurityHelper uses to verify license token signatures.
 */
using Microsoft.IdentityModel.Tokens;

namespace UiPath.Licensing.Library.Core.Utilities
{
	public interface ISecurityKeyProvider
	{
		AsymmetricSecurityKey PublicKey { get; }
	}
}
