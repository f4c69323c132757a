/*
 * Binds an authorization rule from a request and copies it into an AuthorizationRule entity. The
 * extension method maps each of the seven fields directly, including Id, which is passed through
 * unchanged rather than generated here.
 */
using System.Security.Principal;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request
{
    public class AuthorizationRuleRequest
    {
        public int Id { get; set; }
        public string? Sid { get; set; }
        public string? Name { get; set; }
        public string? Domain { get; set; }
        public string? FullName { get; set; }
        public bool IsUser { get; set; }
        public bool IsProtected { get; set; }
    }

    public static class AuthorizationRuleRequestExtensions
    {
        /// <summary>
        /// Returns a fresh entity on every call; null strings stay null and both flags are copied
        /// as sent.
        /// </summary>
        public static AuthorizationRule ToAuthorizationRule(this AuthorizationRuleRequest request)
        {
            return new AuthorizationRule
            {
                Id = request.Id,
                Sid = request.Sid,
                Name = request.Name,
                Domain = request.Domain,
                FullName = request.FullName,
                IsUser = request.IsUser,
                IsProtected = request.IsProtected
            };
        }
    }
}
