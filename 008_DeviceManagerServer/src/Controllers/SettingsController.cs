/*
 * Registers GET and PUT endpoints for the TLS and 802.1X certificate authority settings under
 * settings/certificate/tls and settings/certificate/dot1x. Each GET wraps the current settings
 * from its service in a response object. Each PUT first parses the request into domain settings
 * and returns a validation problem if parsing fails. It then hands the settings to the service,
 * maps a returned error to a 400 with problem details, or answers 204 on success.
 */
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Service.Certificate;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;

namespace DeviceManagerServer.Controllers;

public static class SettingsController
{
    /// <summary>
    /// Route names given to the two GET endpoints so links can be generated to them by name.
    /// </summary>
    private const string TlsSettingsPath = "GetTlsCertificateAuthoritySettings";
    private const string Dot1XSettingsPath = "Get802_1XCertificateAuthoritySettings";

    public static RouteGroupBuilder RegisterSettingsApi(this RouteGroupBuilder routeBuilder)
    {
        var settingsRoute = routeBuilder.MapGroup("settings")
            .WithTags("Settings");
        var certificateAuthoritySettingsRoute = settingsRoute.MapGroup("certificate");
        var tlsSettingsRoute = certificateAuthoritySettingsRoute.MapGroup("tls");
        var dot1XSettingRoute = certificateAuthoritySettingsRoute.MapGroup("dot1x");

        tlsSettingsRoute.MapGet("", Results<Ok<TlsSettingsResponse>, NotFound> (ITlsSettingsService tlsSettingsService)
            =>
        {
            var response = tlsSettingsService.GetSettings();
            var dto = new TlsSettingsResponse(response);
            return TypedResults.Ok(dto);
        }).WithName(TlsSettingsPath);

        tlsSettingsRoute.MapPut("", (TlsSettingsRequest request, ITlsSettingsService tlsSettingsService) =>
        {
            // The out value is only used after the parse has succeeded.
            var parseResult = request.ParseToTlsSettingsRequest(out var tlsSettings);
            if (!parseResult.Succeeded)
            {
                return parseResult.ToValidationProblem();
            }
        
            // A non-null return is the service's error; null means the update went through.
            var error = tlsSettingsService.Update(tlsSettings);
            if (error is not null)
            {
                var problemDetails = new ProblemDetails
                {
                    Title = "Settings error",
                    Extensions = error.ToDictionary()
                };
                // The cast gives the lambda's return expressions a common type, to which the
                // ValidationProblem and NoContent returns convert implicitly; without it the
                // lambda's return type could not be inferred.
                return (Results<Created, NoContent, BadRequest<ProblemDetails>, ValidationProblem>)TypedResults.BadRequest(problemDetails);
            }
        
            return TypedResults.NoContent();
        });

        dot1XSettingRoute.MapGet("", Results<Ok<Dot1XSettingsResponse>, NotFound> (IDot1XSettingsService dot1XSettingsService)
            =>
        {
            var response = dot1XSettingsService.GetSettings();
            var dto = new Dot1XSettingsResponse(response);
            return TypedResults.Ok(dto);
        }).WithName(Dot1XSettingsPath);

        dot1XSettingRoute.MapPut("", (Dot1XSettingsRequest request, IDot1XSettingsService dot1XSettingsService) =>
        {
            // Same parse, update and error mapping as the TLS PUT, against the 802.1X service.
            var parseResult = request.ParseToDot1XSettings(out var dot1XSettings);
            if (!parseResult.Succeeded)
            {
                return parseResult.ToValidationProblem();
            }
        
            var error = dot1XSettingsService.Update(dot1XSettings);
            if (error is not null)
            {
                var problemDetails = new ProblemDetails
                {
                    Title = "Settings error",
                    Extensions = error.ToDictionary()
                };
                return (Results<Created, NoContent, BadRequest<ProblemDetails>, ValidationProblem>)TypedResults.BadRequest(problemDetails);
            }
        
            return TypedResults.NoContent();
        });


        // Returns the group it was given, not the settings group, so registrations can be chained
        // at the same level.
        return routeBuilder;
    }
}
