/*
 * Carries a CSR call's status, reason and success flag, plus the Base64 CSR, which is null when
 * the call failed.
 */
using System.Net;

namespace DeviceCommunication.Service.Certificate;

public class CreateCsrResponseInfo(
    HttpStatusCode statusCode,
    string reasonPhrase,
    bool isValid,
    string csr64Encoded)
    : ResponseInfo(statusCode, reasonPhrase, isValid)
{
    public string Csr64Encoded { get; } = csr64Encoded;
}
