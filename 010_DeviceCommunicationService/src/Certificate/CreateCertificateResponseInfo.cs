/*
 * Result of a certificate change on a device, adding nothing to the base status, reason and
 * validity.
 */
namespace DeviceCommunication.Service.Certificate;

using System.Net;

public class CreateCertificateResponseInfo : ResponseInfo
{
    public CreateCertificateResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid) : base(
        httpStatusCode,
        reasonPhrase, isValid)
    {
    }
}
