/*
 * Lists account roles, the HTTP/HTTPS authentication combinations, and an Unknown fallback.
 */
namespace DeviceManagerServer.Domain.Device
{
	public enum SecurityMode
	{
		Administrator,
		User,
		Guest,
		HttpsBasic,
		HttpsDigest,
		HttpBasic,
		HttpDigest,
		Unknown
	}
}
