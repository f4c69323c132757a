/*
 * Response shapes for a certificate authority chain and the endpoint certificate it ends in.
 */
namespace DeviceManagerServer.Controllers.Response;

public class CertificateAuthorityResponse
{
    /// <summary>
    /// Because every member is required, object initializers must set all of them or the build
    /// fails.
    /// </summary>
    public required ChainEndpointResponse ChainEndpoint { get; set; }
    public required string CertificateAuthorityChain { get; set; }
    public required string FileFormat { get; set; }
}

public class ChainEndpointResponse
{
    public required string Thumbprint { get; set; }
    public required bool HasPrivateKey { get; set; }
}
