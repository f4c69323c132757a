/*
 * Holds the outcome of a device call plus a list of CA identity strings, stored as given and
 * exposed through a getter-only property.
 */
namespace DeviceCommunication.Service.Certificate;

using System.Collections.Generic;
using System.Net;

public class CaIdentityResponseInfo : ResponseInfo
{
    public CaIdentityResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid,
        List<string> caIdentities) : base(httpStatusCode, reasonPhrase, isValid) =>
        CaIdentities = caIdentities;

    public List<string> CaIdentities { get; }
}
