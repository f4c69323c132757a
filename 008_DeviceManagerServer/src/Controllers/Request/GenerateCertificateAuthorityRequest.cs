/*
 * Validates a request for a new certificate authority and turns it into a
 * CertificateAuthorityGenerationSpecification made of a subject name, extensions and a key type.
 * The entry method runs three parsers in turn (key type, distinguished name, extensions). Each
 * parser returns its own error list plus an out value, and the lists are merged so one call
 * reports every problem. The specification is built whether or not errors were found, so callers
 * must check the returned ParseResult first.
 */
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Controllers.Request;

public class GenerateCertificateAuthorityRequest
{
    /// <summary>
    /// These are the accepted algorithm and size strings. They are compared with OrdinalIgnoreCase
    /// and repeated in the error messages that list valid values.
    /// </summary>
    private const string KeyEncryptionAlgorithmRsa = "rsa";
    private const string KeyEncryptionAlgorithmEcc = "ec";
    private const string KeyEncryptionAlgorithmSpec2048 = "2048";
    private const string KeyEncryptionAlgorithmSpec4096 = "4096";
    private const string KeyEncryptionAlgorithmSpecNist384 = "nist384";
    private const string KeyEncryptionAlgorithmSpecNist256 = "nist256";
    /// <summary>
    /// These are the key types chosen when the size is blank, and also the fallbacks assigned
    /// beside an error.
    /// </summary>
    private const CertificateKeyType DefaultRsaEncryptionAlgorithm = CertificateKeyType.Rsa4096;
    private const CertificateKeyType DefaultEccEncryptionAlgorithm = CertificateKeyType.Ecc384;

    public required string CommonName { get; set; }
    public required string Organization { get; set; }
    public string Unit { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public required string KeyEncryptionAlgorithm { get; set; }
    /// <summary>
    /// This property is neither required nor initialised, so it may be null. ParseKeyType treats
    /// null, empty or whitespace as blank and then picks the algorithm's default size.
    /// </summary>
    public string KeyEncryptionAlgorithmSpec { get; set; }
    public string OnlineCertificationStatusProtocol { get; set; } = string.Empty;
    public string CertificateRevocationList { get; set; } = string.Empty;

    public ParseResult ParseToCertificateGenerateSpecification(out CertificateAuthorityGenerationSpecification certificateAuthorityGenerationSpecification)
    {
        var certificateKeyTypeParseErrors = ParseKeyType(out var certificateKeyType);
        // Errors end up in parser order: key type first, then name, then extensions.
        var distinguishedNameParseErrors = ParseDistinguishedName(out var distinguishedName);
        var extensionParseErrors = ParseExtensions(out var extensions);
        var errors = new List<ParseError>();
        errors.AddRange(certificateKeyTypeParseErrors);
        errors.AddRange(distinguishedNameParseErrors);
        errors.AddRange(extensionParseErrors);

        certificateAuthorityGenerationSpecification = new CertificateAuthorityGenerationSpecification(
            distinguishedName,
            extensions,
            certificateKeyType
            );

        return errors.Count == 0 ? ParseResult.Success : ParseResult.Fail([.. errors]);
    }

    /// <summary>
    /// Picks the key type from the algorithm and size pair. rsa with blank or 4096 gives Rsa4096,
    /// and rsa with 2048 gives Rsa2048. ec with blank or nist384 gives Ecc384, and ec with nist256
    /// gives Ecc256. A size that doesn't fit its algorithm adds one error naming that algorithm's
    /// valid sizes. keyType is assigned on every path, including error paths.
    /// </summary>
    private List<ParseError> ParseKeyType(out CertificateKeyType keyType)
    {
        var isRsaAlgo = string.Equals(KeyEncryptionAlgorithm, KeyEncryptionAlgorithmRsa, StringComparison.OrdinalIgnoreCase);
        var isEccAlgo = string.Equals(KeyEncryptionAlgorithm, KeyEncryptionAlgorithmEcc, StringComparison.OrdinalIgnoreCase);

        var isSpecEmpty = string.IsNullOrWhiteSpace(KeyEncryptionAlgorithmSpec);
        var isSpec2048 = string.Equals(KeyEncryptionAlgorithmSpec, KeyEncryptionAlgorithmSpec2048, StringComparison.OrdinalIgnoreCase);
        var isSpec4096 = string.Equals(KeyEncryptionAlgorithmSpec, KeyEncryptionAlgorithmSpec4096, StringComparison.OrdinalIgnoreCase);
        var isSpecNist384 = string.Equals(KeyEncryptionAlgorithmSpec, KeyEncryptionAlgorithmSpecNist384, StringComparison.OrdinalIgnoreCase);
        var isSpecNist256 = string.Equals(KeyEncryptionAlgorithmSpec, KeyEncryptionAlgorithmSpecNist256, StringComparison.OrdinalIgnoreCase);

        var errorList = new List<ParseError>();

        if (isRsaAlgo)
        {
            if (isSpecEmpty)
            {
                keyType = DefaultRsaEncryptionAlgorithm;
            }
            else if (isSpec2048)
            {
                keyType = CertificateKeyType.Rsa2048;
            }
            else if (isSpec4096)
            {
                keyType = DefaultRsaEncryptionAlgorithm;
            }
            else
            {
                keyType = DefaultEccEncryptionAlgorithm;
                errorList.Add(new ParseError
                {
                    Code = nameof(KeyEncryptionAlgorithmSpec),
                    Description =
                        $"KeyEncryptionAlgorithmSpec '{KeyEncryptionAlgorithmSpec}' is not valid. " +
                        $"Valid values when " +
                        $"KeyEncryptionAlgorithm is set to '{KeyEncryptionAlgorithmRsa}' are: {KeyEncryptionAlgorithmSpec2048} and {KeyEncryptionAlgorithmSpec4096}"
                });
            }
        }
        else if (isEccAlgo)
        {
            if (isSpecEmpty)
            {
                keyType = DefaultEccEncryptionAlgorithm;
            }
            else if (isSpecNist384)
            {
                keyType = DefaultEccEncryptionAlgorithm;
            }
            else if (isSpecNist256)
            {
                keyType = CertificateKeyType.Ecc256;
            }
            else
            {
                keyType = DefaultEccEncryptionAlgorithm;
                errorList.Add(new ParseError
                {
                    Code = nameof(KeyEncryptionAlgorithmSpec),
                    Description =
                        $"KeyEncryptionAlgorithmSpec '{KeyEncryptionAlgorithmSpec}' is not valid. " +
                        $"Valid values when " +
                        $"KeyEncryptionAlgorithm is set to '{KeyEncryptionAlgorithmEcc}' are: {KeyEncryptionAlgorithmSpecNist384} and {KeyEncryptionAlgorithmSpecNist256}"
                });
            }
        }
        else
        {
            // An unknown algorithm always adds one error, and adds a second only when the size
            // matches none of the four known values. For example, "dsa" with "2048" gives one
            // error, while "dsa" with "1024" gives two.
            keyType = DefaultEccEncryptionAlgorithm;
            errorList.Add(new ParseError
            {
                Code = nameof(KeyEncryptionAlgorithm),
                Description =
                    $"KeyEncryptionAlgorithm '{KeyEncryptionAlgorithm}' is not valid. " +
                    $"Valid values are: {KeyEncryptionAlgorithmRsa} and {KeyEncryptionAlgorithmEcc}"
            });

            if (!isSpecEmpty && !isSpec2048 && !isSpec4096 && !isSpecNist384 && !isSpecNist256)
            {
                errorList.Add(new ParseError
                {
                    Code = nameof(KeyEncryptionAlgorithmSpec),
                    Description =
                        $"KeyEncryptionAlgorithmSpec '{KeyEncryptionAlgorithmSpec}' is not valid. " +
                        $"Valid values are: {KeyEncryptionAlgorithmSpec2048}, {KeyEncryptionAlgorithmSpec4096}, {KeyEncryptionAlgorithmSpecNist384}, {KeyEncryptionAlgorithmSpecNist256}"
                });
            }
        }

        return errorList;
    }

    /// <summary>
    /// Builds the subject name from six fields in a fixed order (common name, organization,
    /// country, state, locality, unit), and that order is the order of components in the encoded
    /// name. Problems are collected rather than thrown, and Build still runs on whatever was added.
    /// </summary>
    private List<ParseError> ParseDistinguishedName(out X500DistinguishedName distinguishedName)
    {
        var builder = new X500DistinguishedNameBuilder();
        var parseErrorList = new List<ParseError>();

        AddRequiredName(nameof(CommonName), CommonName, builder.AddCommonName);
        AddRequiredName(nameof(Organization), Organization, builder.AddOrganizationName);
        AddOptionalName(nameof(Country), Country, builder.AddCountryOrRegion);
        AddOptionalName(nameof(State), State, builder.AddStateOrProvinceName);
        AddOptionalName(nameof(City), City, builder.AddLocalityName);
        AddOptionalName(nameof(Unit), Unit, builder.AddOrganizationalUnitName);

        distinguishedName = builder.Build();
        return parseErrorList;

        // A null, empty or whitespace-only value is an error. Otherwise the value goes through the
        // same add-and-catch path as an optional field.
        void AddRequiredName(string fieldName, string fieldValue, Action<string> addToBuilder)
        {
            if (string.IsNullOrWhiteSpace(fieldValue))
            {
                parseErrorList.Add(new ParseError
                {
                    Code = fieldName,
                    Description = $"{fieldName} must not be empty"
                });
            }
            else
            {
                AddOptionalName(fieldName, fieldValue, addToBuilder);
            }
        }

        // Only null or empty values are skipped, so a whitespace-only optional value is passed to
        // the builder. An ArgumentException from the builder becomes a ParseError carrying the
        // builder's message, while other exceptions propagate.
        void AddOptionalName(string fieldName, string fieldValue, Action<string> addToBuilder)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return;
            }

            try
            {
                addToBuilder(fieldValue);
            }
            catch (ArgumentException e)
            {
                parseErrorList.Add(new ParseError
                {
                    Code = fieldName,
                    Description = $"Incorrect {fieldName} '{fieldValue}': {e.Message}"
                });
            }
        }
    }

    /// <summary>
    /// Adds an Authority Information Access extension for the OCSP address and a CRL Distribution
    /// Points extension for the CRL address, each only when its field is non-empty. If both fields
    /// are empty the collection is empty, which is not an error.
    /// </summary>
    private List<ParseError> ParseExtensions(out Collection<X509Extension> extensions)
    {
        var parseErrorList = new List<ParseError>();
        var parsedExtensions = new Collection<X509Extension>();
        AddExtension(nameof(OnlineCertificationStatusProtocol), OnlineCertificationStatusProtocol, CreateAiaExtension);
        AddExtension(nameof(CertificateRevocationList), CertificateRevocationList, CreateCrlExtension);

        extensions = parsedExtensions;
        return parseErrorList;

        void AddExtension(string fieldName, string fieldValue, Func<string, X509Extension> createExtension)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return;
            }

            // ArgumentException and CryptographicException raised while building an extension
            // become ParseErrors; anything else propagates to the caller.
            try
            {
                parsedExtensions.Add(createExtension(fieldValue));
            }
            catch (Exception e) when (e is ArgumentException or CryptographicException)
            {
                parseErrorList.Add(new ParseError
                {
                    Code = fieldName,
                    Description = $"Incorrect {fieldName} '{fieldValue}': {e.Message}"
                });
            }
        }
    }

    /// <summary>
    /// Puts the single value in the OCSP list, leaves the CA issuers list empty and marks the
    /// extension non-critical.
    /// </summary>
    private static X509AuthorityInformationAccessExtension CreateAiaExtension(string aia)
    {
        return new X509AuthorityInformationAccessExtension([aia], [], false);
    }

    /// <summary>
    /// Builds a non-critical CRL Distribution Points extension holding one URI.
    /// </summary>
    private static X509Extension CreateCrlExtension(string crlUrl)
    {
        return CertificateRevocationListBuilder.BuildCrlDistributionPointExtension([crlUrl], false);
    }
}
