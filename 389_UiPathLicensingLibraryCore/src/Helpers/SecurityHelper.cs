/*
 * Turns activation data, a signed JWT, into a LicenseInfo. ValidateToken first verifies the
 * signature against the provider's public key. Unless the license claim marks the license as
 * air-gapped, it then checks that the license is bound to the ids the caller passed. Deserialize
 * reads the JSON in the "license" claim and overlays version and activation from the token header.
 * Argument and signature errors from the handler become the library's LicenseException types.
 */
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.Utilities;

namespace UiPath.Licensing.Library.Core.Helpers
{
	internal static class SecurityHelper
	{
		/// <summary>
		/// The claim JSON is parsed here, after full validation, and once more during the
		/// model-data check when the license is not air-gapped.
		/// </summary>
		public static LicenseInfo GetLicenseInfo(string activationData, ISecurityKeyProvider securityKeyProvider, IDictionary<string, string> licensingModelData)
		{
			return Deserialize(ValidateToken(activationData, securityKeyProvider, licensingModelData));
		}

		public static JwtSecurityToken ValidateToken(string rawData, ISecurityKeyProvider securityKeyProvider, IDictionary<string, string> licensingModelData)
		{
			JwtSecurityTokenHandler securityTokenHandler = new JwtSecurityTokenHandler();

			// Only the signature is enforced. Expiry, lifetime, audience and issuer are not
			// checked, so no date in the license is judged here.
			var validationParameters = new TokenValidationParameters
			{
				RequireExpirationTime = false,
				RequireSignedTokens = true,
				ValidateAudience = false,
				ValidateIssuer = false,
				ValidateLifetime = false,
				IssuerSigningKey = securityKeyProvider.PublicKey
			};

			try
			{
				securityTokenHandler.ValidateToken(rawData, validationParameters, out var securityToken);

				// This runs only after the handler has accepted the signature. Air-gapped licenses
				// skip the id binding check entirely.
				if (!IsAirGapped(securityToken as JwtSecurityToken))
				{
					ValidateLicenseModelData(securityToken as JwtSecurityToken, licensingModelData);
				}

				return securityToken as JwtSecurityToken;
			}
			catch (ArgumentException argumentException)
			{
				// ArgumentException and its subtypes become a format error.
				// IncompatibleLicenseModelDataException is not an ArgumentException, so it passes
				// through unchanged.
				throw new IncompatibleLicenseFormatException(argumentException);
			}
			catch (SecurityTokenInvalidSignatureException securityTokenInvalidSignatureException)
			{
				// Any exception type not caught here propagates exactly as thrown.
				throw new LicenseSignatureValidationException(securityTokenInvalidSignatureException);
			}
		}

		/// <summary>
		/// Throws when either side lacks model data, even for a license model that the switch below
		/// does not check.
		/// </summary>
		private static void ValidateLicenseModelData(JwtSecurityToken token, IDictionary<string, string> licensingModelData)
		{
			var licenseInfo = Deserialize(token);

			if (licensingModelData == null || licenseInfo.LicensingModelData == null)
			{
				throw new IncompatibleLicenseModelDataException();
			}

			// A license model not listed here passes with no id comparison. Account and instance
			// ids must match exactly. Machine and user ids ignore case, so license machineId "ABC"
			// with caller machineId "abc" passes.
			switch (licenseInfo.LicenseModel)
			{
				case "ACCOUNT":
					if (!licensingModelData.ContainsKey("accountId") || !licensingModelData["accountId"].Equals(licenseInfo.LicensingModelData.AccountId))
					{
						throw new IncompatibleLicenseModelDataException();
					}
					break;

				case "INSTANCE":
					if (!licensingModelData.ContainsKey("instanceId") || !licensingModelData["instanceId"].Equals(licenseInfo.LicensingModelData.InstanceId))
					{
						throw new IncompatibleLicenseModelDataException();
					}
					break;

				case "MACHINE":
					if (!licensingModelData.ContainsKey("machineId") || !licensingModelData["machineId"].Equals(licenseInfo.LicensingModelData.MachineId, StringComparison.InvariantCultureIgnoreCase))
					{
						throw new IncompatibleLicenseModelDataException();
					}
					break;

				case "USER":
					if (!licensingModelData.ContainsKey("userId") || !licensingModelData["userId"].Equals(licenseInfo.LicensingModelData.UserId, StringComparison.InvariantCultureIgnoreCase))
					{
						throw new IncompatibleLicenseModelDataException();
					}
					break;
			}
		}

		private static LicenseInfo Deserialize(JwtSecurityToken securityToken)
		{
			// First throws InvalidOperationException when there is no "license" claim. The header
			// lookups below throw KeyNotFoundException when "version" or "activation" is absent.
			var rawLicenseInfo = securityToken.Claims.First(claim => claim.Type == "license").Value;
			var rawVersion = securityToken.Header["version"].ToString();
			var rawActivation = securityToken.Header["activation"].ToString();

			var licenseInfo = JsonConvert.DeserializeObject<LicenseInfo>(rawLicenseInfo);

			// Header values replace any activation or version given in the claim JSON. long.Parse
			// throws on a non-numeric activation value.
			licenseInfo.Activation = long.Parse(rawActivation);
			licenseInfo.Version = rawVersion;

			return licenseInfo;
		}

		private static bool IsAirGapped(JwtSecurityToken securityToken)
		{
			var rawLicenseInfo = securityToken.Claims.First(claim => claim.Type == "license").Value;
			var airGappedHolder = new AirGappedHolder();
			JsonConvert.PopulateObject(rawLicenseInfo, airGappedHolder);

			// A missing or null airGapped value means the license is not air-gapped. bool.Parse
			// accepts "true" or "false" in any letter case and throws FormatException on other
			// text; the catches in ValidateToken do not map that exception.
			return airGappedHolder.AirGapped != null && bool.Parse(airGappedHolder.AirGapped);
		}

		/// <summary>
		/// Reads only airGapped, as text, separately from LicenseInfo's own bool? AirGapped.
		/// </summary>
		private class AirGappedHolder
		{
			[JsonProperty("airGapped")]
			public string AirGapped { get; set; }
		}
	}
}
