/*
 * Adds an HTTP bearer security scheme to the generated OpenAPI document and marks every operation
 * as needing it, but only when an authentication scheme with the Identity bearer name is
 * registered. Each transform asks the scheme provider, registers the scheme under that name, then
 * appends one shared requirement to each operation's security list.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.OpenApi;

namespace DeviceManagerServer.Configuration.Security;

public class BearerSecuritySchemeTransformer(IAuthenticationSchemeProvider authenticationSchemeProvider)
    : IOpenApiDocumentTransformer
{
    public async Task TransformAsync(
        OpenApiDocument document,
        OpenApiDocumentTransformerContext context,
        CancellationToken cancellationToken
    )
    {
        var authenticationSchemes = await authenticationSchemeProvider.GetAllSchemesAsync();

        // The name match ignores case, so any casing of the registered bearer scheme triggers
        // this.
        if (authenticationSchemes.Any(s => s.Name.Equals(IdentityConstants.BearerScheme, StringComparison.OrdinalIgnoreCase)))
        {
            var securityScheme = new OpenApiSecurityScheme
            {
                Type = SecuritySchemeType.Http,
                Scheme = "bearer",
                BearerFormat = IdentityConstants.BearerScheme,
                Description = "Bearer token authentication",
            };

            // Makes sure the components container exists before the scheme is added to it.
            document.Components ??= new OpenApiComponents();
            document.AddComponent(IdentityConstants.BearerScheme, securityScheme);

            // The scope list is empty because OpenAPI bearer schemes carry no scopes.
            var securityRequirement = new OpenApiSecurityRequirement
            {
                [
                    new OpenApiSecuritySchemeReference(
                        IdentityConstants.BearerScheme,
                        document
                    )
                ] = new List<string>()
            };

            var scalarSecurity = securityRequirement;

            // Every path item is expected to have Operations set, since the null-forgiving
            // operator skips that check.
            foreach (var operation in document.Paths.Values.SelectMany(pathItem => pathItem.Operations!.Values))
                (operation.Security ??= []).Add(scalarSecurity);
        }
    }
}
