/*
 * Maps an HTTP scheme and an authentication scheme to the SecurityMode value for that pair, first
 * replacing any authentication scheme it cannot pair with a default.
 */
using System.Net;

namespace DeviceManagerServer.Domain.Device
{
	public static class SecurityModeUtils
	{
		public static SecurityMode Generate(HttpScheme httpScheme, AuthenticationSchemes authScheme)
		{
			// Anything other than exactly Digest or Basic, including combined flags such as
			// Basic|Digest, is replaced: HTTP defaults to Digest, HTTPS to Basic.
			if (authScheme is not (AuthenticationSchemes.Digest or AuthenticationSchemes.Basic))
			{
				authScheme = httpScheme == HttpScheme.Http
							? AuthenticationSchemes.Digest
							: AuthenticationSchemes.Basic;
			}

			// Unknown is reached only for an HttpScheme value outside its two named members.
			return (httpScheme, authScheme) switch
			{
				(HttpScheme.Http, AuthenticationSchemes.Basic) => SecurityMode.HttpBasic,
				(HttpScheme.Http, AuthenticationSchemes.Digest) => SecurityMode.HttpDigest,
				(HttpScheme.Https, AuthenticationSchemes.Basic) => SecurityMode.HttpsBasic,
				(HttpScheme.Https, AuthenticationSchemes.Digest) => SecurityMode.HttpsDigest,
				_ => SecurityMode.Unknown,
			};
		}
	}
}
