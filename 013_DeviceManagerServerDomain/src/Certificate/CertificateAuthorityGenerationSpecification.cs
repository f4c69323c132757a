/*
 * Immutable record carrying a distinguished name, a set of X.509 extensions and a key type
 * together.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Domain.Certificate;

public record CertificateAuthorityGenerationSpecification(X500DistinguishedName DistinguishedName, ICollection<X509Extension> Extensions, CertificateKeyType KeyType);
