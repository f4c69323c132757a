/*
 * Wraps a CertificateAuthorityErrorTag in an exception and keeps the tag readable through
 * ErrorTag. The base message is a fixed English sentence picked from the tag, so callers can
 * branch on the tag and still log readable text.
 */
namespace DeviceManagerServer.Service.Certificate;

public sealed class CertificateAuthorityCreateErrorException : Exception
{
    public CertificateAuthorityErrorTag ErrorTag { get; }

    public CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag errorTag)
        : base(ParseErrorCode(errorTag))
    {
        ErrorTag = errorTag;
    }

    /// <summary>
    /// The discard arm catches any tag not listed, including undefined numeric values cast to the
    /// enum, and gives the unknown-error sentence.
    /// </summary>
    private static string ParseErrorCode(CertificateAuthorityErrorTag errorCode) =>
        errorCode switch
        {
            CertificateAuthorityErrorTag.InvalidFileFormat =>
                "The certificate file format is invalid.",
            CertificateAuthorityErrorTag.WrongPassword =>
                "The provided password is incorrect.",
            CertificateAuthorityErrorTag.InvalidCertificateAuthority =>
                "The certificate authority is invalid.",
            CertificateAuthorityErrorTag.HasNoPrivateKey =>
                "The certificate does not contain a private key, but one was expected.",
            _ =>
                "An unknown error occurred."
        };
}
