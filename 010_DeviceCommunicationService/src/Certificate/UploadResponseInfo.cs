/*
 * Result of an upload-style device call, passing status, reason and validity straight to the base.
 */
namespace DeviceCommunication.Service.Certificate;

using System.Net;

public class UploadResponseInfo : ResponseInfo
{
    public UploadResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid) : base(httpStatusCode,
        reasonPhrase, isValid)
    {
    }
}
