/*
 * Carries the status code, reason and validity of a getApiList call, plus the parsed list. The
 * two-argument constructor leaves ApiList null and is used on HTTP or parse failure. The
 * three-argument constructor is used after a successful parse.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace DeviceCommunication.Service.ApiDiscovery
{
    public class GetApiListResponse : ResponseInfo
    {
        public GetApiListResponse(HttpResponseMessage httpResponseMessage, bool isValid, List<GetApiListResponseApiListItem> apiList) : base(httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase, isValid)
        {
            ApiList = apiList;
        }

        public GetApiListResponse(HttpResponseMessage httpResponseMessage, bool isValid) : base(httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase, isValid)
        {
        }

        public List<GetApiListResponseApiListItem> ApiList { get; }
    }
}
