/*
 * Defines the response shape for an authorization rule, plus an extension method that fills it
 * from the AuthorizationRule entity one field at a time.
 */
namespace DeviceManagerServer.Controllers.Response;

public class AuthorizationRuleResponse
{
    public int Id { get; set; }
    public string Sid { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Domain is the only nullable string here, and the mapper passes a null domain through
    /// unchanged.
    /// </summary>
    public string? Domain { get; set; }
    public string FullName { get; set; }
    public bool IsUser { get; set; }
    public bool IsProtected { get; set; }
}

public static class AuthorizationRuleResponseExtensions
{
    /// <summary>
    /// Converts the AuthorizationRule entity to an AuthorizationRuleResponse.
    /// </summary>
    /// <param name="rule">The authorization rule to convert</param>
    /// <returns>The converted response</returns>
    public static AuthorizationRuleResponse ToAuthorizationRuleResponse(this Models.Entities.AuthorizationRule rule)
    {
        // The mapping is flat, so a new field on the response must also be assigned here or it
        // keeps its default.
        return new AuthorizationRuleResponse
        {
            Id = rule.Id,
            Sid = rule.Sid,
            Name = rule.Name,
            Domain = rule.Domain,
            FullName = rule.FullName,
            IsUser = rule.IsUser,
            IsProtected = rule.IsProtected,
        };
    }
}
