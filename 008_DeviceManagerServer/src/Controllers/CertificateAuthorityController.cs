/*
 * Exposes the certificate-authority inventory over HTTP as minimal-API endpoints under a
 * "certificates" route group: list, fetch one by thumbprint, upload a file, generate a self-signed
 * chain and delete. Each route lambda only forwards to a private static handler, which validates
 * input, calls ICertificateAuthorityService and turns the outcome into a typed result. Upload and
 * generation answer 201 with a Location path built from the named fetch route, so that route name
 * and its "thumbprint" parameter must stay in step with the link generation. Input errors come
 * back as single-entry validation problems keyed by an error code.
 */
using System.ComponentModel.DataAnnotations;
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Service.Certificate;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.AspNetCore.Routing;
using Microsoft.OpenApi;
using static DeviceManagerServer.Controllers.Request.CertificateAuthorityFormatRequestExtensions;

namespace DeviceManagerServer.Controllers;

public static class CertificateAuthorityController
{
    /// <summary>
    /// Extensions are compared to Path.GetExtension output, which keeps the leading dot, and the
    /// comparison is exact, so the case must match too.
    /// </summary>
    private static readonly string[] ValidCertificateFileTypes = [".pem", ".cer", ".crt", ".der", ".pfx", ".p12", ".p7b"];
    
    /// <summary>
    /// Serves as the endpoint name of the fetch-by-thumbprint route and as the name passed to
    /// LinkGenerator for Created locations.
    /// </summary>
    private const string ExportPath = "ExportCertificateAuthority";
    /// <summary>
    /// 1 * 1024 * 1024 * 16 = 16,777,216 bytes; the upload handler divides it back by 1024 twice to
    /// print "16 MB".
    /// </summary>
    private const long MaxCertificateFileSizeBytes = 1L * 1024 * 1024 * 16; // 16 MB
    
    /// <summary>
    /// Returns the outer builder rather than the new group, so the caller's chaining continues on
    /// the parent route group.
    /// </summary>
    public static RouteGroupBuilder RegisterCertificateAuthorityApi(this RouteGroupBuilder routeBuilder)
    {
        RouteGroupBuilder group = routeBuilder
            .MapGroup("certificates")
            .WithTags("Certificate Inventory");
        
        // The format query value defaults to "pem" when it is absent.
        group.MapGet("", (ICertificateAuthorityService certificateAuthorityService, string format = "pem") =>
        {
            return GetAll(format, certificateAuthorityService);
        });

        // Unlike the list route, format has no default here, and withPrivateKey selects whether
        // the exported chain includes the private key.
        group.MapGet("{thumbprint}", (string thumbprint, string format, bool withPrivateKey, ICertificateAuthorityService certificateAuthorityService) =>
            {
                return GetCertificate(thumbprint, format, withPrivateKey, certificateAuthorityService);
            })
            .WithName(ExportPath);

        // The request is bound from multipart form data, and antiforgery validation, which form
        // binding turns on by default, is switched off for this route.
        group.MapPost("", async (
                [FromForm] CertificateAuthorityRequest request,
                ICertificateAuthorityService certificateAuthorityService,
                LinkGenerator linkGenerator) =>
            {
                var result = await AddCertificateAuthorityAsync(request, certificateAuthorityService, linkGenerator, ExportPath);
                return result;
            })
            .DisableAntiforgery();
        
        group.MapPost("self-signed", (
                GenerateCertificateAuthorityRequest request,
                ICertificateAuthorityService certificateAuthorityService,
                LinkGenerator linkGenerator) =>
            {
                return GenerateCertificateAuthority(request, certificateAuthorityService, linkGenerator, ExportPath);
            });
        
        group.MapDelete("{thumbprint}", (string thumbprint, ICertificateAuthorityService certificateAuthorityService) =>
            {
                return DeleteCertificateAuthority(thumbprint, certificateAuthorityService);
            });
        
        return routeBuilder;
    }
    
    /// <summary>
    /// Builds a chain from a parsed generation specification and reports it in PEM with a link to
    /// the fetch route; a null chain from the service becomes 400.
    /// </summary>
    private static Results<Created<CertificateAuthorityResponse>, BadRequest, ValidationProblem> GenerateCertificateAuthority(
        GenerateCertificateAuthorityRequest request,
        ICertificateAuthorityService certificateAuthorityService, 
        LinkGenerator linkGenerator,
        string pathName)
    {
        try
        {
            // The parse reports success separately from the out value; the null-forgiving use
            // below relies on the specification being set whenever Succeeded is true.
            var parseResult = request.ParseToCertificateGenerateSpecification(out CertificateAuthorityGenerationSpecification? specification);
            if (!parseResult.Succeeded)
            {
                return parseResult.ToValidationProblem();
            }
            
            var chain = certificateAuthorityService.GenerateCertificateAuthority(specification!);

            if (chain == null)
            {
                return TypedResults.BadRequest();
            }

            // The response is always PEM here, whatever format a later fetch asks for.
            var pemCertificatesString = chain.Certificates.ExportCertificatePems();

            var response = new CertificateAuthorityResponse()
            {
                ChainEndpoint = new ChainEndpointResponse()
                {
                    Thumbprint = chain.ChainEndpoint.Thumbprint,
                    HasPrivateKey = chain.ChainEndpoint.HasPrivateKey,
                },
                CertificateAuthorityChain = pemCertificatesString,
                FileFormat = "pem"
            };
            
            return TypedResults.Created(
                linkGenerator.GetPathByName(
                    pathName,
                    new RouteValueDictionary
                    {
                        { "thumbprint", chain.ChainEndpoint.Thumbprint }
                    }),
                value: response);
        }
        catch (CertificateAuthorityCreateErrorException e)
        {
            // Service creation errors are keyed by the display name of their error tag; unlike the
            // shared helper, this result also carries a title.
            var dict = new Dictionary<string, string[]>
            {
                { e.ErrorTag.GetDisplayName(), [e.Message] }
            };
            return TypedResults.ValidationProblem(dict, title: "Certificate Authority Creation Failed");
        }
    }
    
    /// <summary>
    /// Rejects an unknown format before touching the service, then maps every chain to a response
    /// in the requested format without private keys.
    /// </summary>
    private static Results<Ok<IEnumerable<CertificateAuthorityResponse>>, ValidationProblem> GetAll(
        string format,
        ICertificateAuthorityService certificateAuthorityService)
    {
        if (!format.TryParseCertificateAuthorityFormatRequest(out var formatEnum))
        {
            // The hint lists the enum member names in lower case, so adding a member to the format
            // enum updates this message automatically.
            return CreateValidationProblem(
                "UnsupportedFormat",
                $"Supported formats: {string.Join(", ", Enum.GetNames<CertificateAuthorityFormatRequest>().Select(n => n.ToLowerInvariant()))}");
        }
        
        var chains = certificateAuthorityService.GetAll();
        
        // Select is deferred, so Export runs for each chain only when the response body is
        // enumerated during serialization, not inside this method.
        var response = chains
        .Select(c => new CertificateAuthorityResponse()
        {
            ChainEndpoint = new ChainEndpointResponse()
            {
                Thumbprint = c.ChainEndpoint.Thumbprint,
                HasPrivateKey = c.ChainEndpoint.HasPrivateKey,
            },
            CertificateAuthorityChain = certificateAuthorityService.Export(c, formatEnum.ToCertificateAuthorityFormat(), false),
            FileFormat = formatEnum.ToFileExtension()
        });
        
        return TypedResults.Ok(response);
    }
    
    /// <summary>
    /// Checks the thumbprint before the format, so a request with both invalid reports only the
    /// thumbprint error.
    /// </summary>
    private static Results<Ok<CertificateAuthorityResponse>, NotFound, ValidationProblem> GetCertificate(
        string thumbprint,
        string format,
        bool withPrivateKey,
        ICertificateAuthorityService certificateAuthorityService)
    {
        CertificateThumbprint certThumbprint;
        
        try
        {
            // Only ArgumentOutOfRangeException from the thumbprint constructor is mapped to a
            // validation problem; any other exception propagates.
            certThumbprint = new CertificateThumbprint(thumbprint);
        }
        catch (ArgumentOutOfRangeException)
        {
            return CreateValidationProblem(
                "InvalidThumbprint",
                "The provided thumbprint is invalid. Thumbprints must be a 40-character hexadecimal string.");
        }

        if (!format.TryParseCertificateAuthorityFormatRequest(out CertificateAuthorityFormatRequest formatEnum))
        {
            return CreateValidationProblem(
                "UnsupportedFormat",
                $"Supported formats: {string.Join(", ", Enum.GetNames<CertificateAuthorityFormatRequest>().Select(n => n.ToLowerInvariant()))}");
        }
        
        var chain = certificateAuthorityService.GetChain(certThumbprint);
        
        // A well-formed thumbprint that matches no stored chain yields 404 rather than a
        // validation problem.
        if (chain is null)
        {
            return TypedResults.NotFound();
        }
        
        var response = new CertificateAuthorityResponse()
        {
            ChainEndpoint = new ChainEndpointResponse()
            {
                Thumbprint = chain.ChainEndpoint.Thumbprint,
                HasPrivateKey = chain.ChainEndpoint.HasPrivateKey,
            },
            CertificateAuthorityChain = withPrivateKey
                ? certificateAuthorityService.Export(chain, formatEnum.ToCertificateAuthorityFormat(), true)
                : certificateAuthorityService.Export(chain, formatEnum.ToCertificateAuthorityFormat(), false),
            FileFormat = formatEnum.ToFileExtension()
        };
        
        return TypedResults.Ok(response);
    }

    /// <summary>
    /// Runs cheap checks (size, then extension) before reading the upload, hands the raw bytes and
    /// passphrase to the service, and returns the stored chain in PEM.
    /// </summary>
    private static async Task<Results<Created<CertificateAuthorityResponse>, BadRequest, ValidationProblem, Conflict>> AddCertificateAuthorityAsync(
        CertificateAuthorityRequest request,
        ICertificateAuthorityService certificateAuthorityService, 
        LinkGenerator linkGenerator,
        string pathName)
    {
        try
        {
            // Size is checked from the reported length before any bytes are read.
            if (request.FileContent.Length > MaxCertificateFileSizeBytes)
            {
                return CreateValidationProblem("FileTooLarge", $"The uploaded file exceeds the maximum allowed size of {MaxCertificateFileSizeBytes/1024/1024} MB.");
            }
            
            var extension = Path.GetExtension(request.FileContent.FileName);
            if (!ValidCertificateFileTypes.Contains(extension))
            {
                return CreateValidationProblem("InvalidFileFormat", $"The certificate file format is invalid. Valid types are: {string.Join(", ", ValidCertificateFileTypes)}");
            }
            
            // The MemoryStream wraps a fixed buffer of exactly the reported length, so it cannot
            // grow; ToArray then returns a copy of that buffer.
            var bytes = new byte[request.FileContent.Length];
            await using var ms = new MemoryStream(bytes);
            
            await request.FileContent.CopyToAsync(ms);
            var fileContent = ms.ToArray();
            
            // The passphrase is passed along with the bytes, as password-protected formats such as
            // .pfx and .p12 are among the accepted extensions.
            var chain = certificateAuthorityService.AddFromFile(fileContent, request.PassPhrase);

            // A null chain from the service is reported as 409 Conflict rather than 400.
            if (chain == null)
            {
                return TypedResults.Conflict();
            }

            // Whatever file type was uploaded, the response reports the chain as PEM.
            var pemCertificatesString = chain.Certificates.ExportCertificatePems();

            var response = new CertificateAuthorityResponse()
            {
                ChainEndpoint = new ChainEndpointResponse()
                {
                    Thumbprint = chain.ChainEndpoint.Thumbprint,
                    HasPrivateKey = chain.ChainEndpoint.HasPrivateKey,
                },
                CertificateAuthorityChain = pemCertificatesString,
                FileFormat = "pem"
            };
            
            return TypedResults.Created(
                linkGenerator.GetPathByName(
                    pathName,
                    new RouteValueDictionary
                    {
                        { "thumbprint", chain.ChainEndpoint.Thumbprint }
                    }),
                value: response);
        }
        catch (CertificateAuthorityCreateErrorException e)
        {
            // Unlike the generate handler, this uses the shared helper, so no title is set.
            return CreateValidationProblem(e.ErrorTag.GetDisplayName(), e.Message);
        }
    }
    
    /// <summary>
    /// Validates the thumbprint the same way as the fetch route, then maps the service's boolean to
    /// 204 when it returns true or 404 when it returns false.
    /// </summary>
    private static Results<NoContent, NotFound, ValidationProblem> DeleteCertificateAuthority(
        string thumbprint,
        ICertificateAuthorityService certificateAuthorityService)
    {
        CertificateThumbprint certThumbprint;
        
        try
        {
            certThumbprint = new CertificateThumbprint(thumbprint);
        }
        catch (ArgumentOutOfRangeException)
        {
            return CreateValidationProblem(
                "InvalidThumbprint",
                "The provided thumbprint is invalid. Thumbprints must be a 40-character hexadecimal string.");
        }
        
        var deleted = certificateAuthorityService.Delete(certThumbprint);
        
        if (!deleted)
        {
            return TypedResults.NotFound();
        }
        return TypedResults.NoContent();
    }
    
    /// <summary>
    /// Wraps a single error code and message into a one-entry errors dictionary for a 400
    /// validation-problem response; it sets no title.
    /// </summary>
    private static ValidationProblem CreateValidationProblem(string errorCode, string errorDescription)
    {
        var dict = new Dictionary<string, string[]>
        {
            { errorCode, [errorDescription] }
        };
        return TypedResults.ValidationProblem(dict);
    }
}
