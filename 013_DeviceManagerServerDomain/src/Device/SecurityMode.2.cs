/*
 * Pairs scheme with authentication; Unknown is -1, so a default zero means HttpBasic.
 */
namespace DeviceManagerServer.Domain.Device;

public enum SecurityMode
{
    Unknown = -1,
    HttpBasic = 0,
    HttpDigest = 1,
    HttpsBasic = 2,
    HttpsDigest = 3
}
