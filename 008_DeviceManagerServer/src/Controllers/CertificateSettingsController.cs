/*
 * Exposes list, fetch, create, update and delete endpoints for per-device certificate settings
 * under api/certificate-settings. Incoming DTOs are converted with ToEntity before they reach
 * ICertificateRepository. POST builds its location URL from the returned entity's DeviceId, and
 * PUT requires the route id to equal the body's DeviceId.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Routing;

namespace DeviceManagerServer.Controllers;

public static class CertificateSettingsController
{
	public static WebApplication RegisterCertificateSettingsApi(this WebApplication app)
	{
		var group = app
			.MapGroup("api/certificate-settings")
			.WithTags("Certificate Settings");

		group.MapGet("",
				async (ICertificateRepository certificateRepository) =>
				{
					IEnumerable<DeviceCertificateSetting> certificates = await certificateRepository.GetAsync();
					return TypedResults.Ok(certificates);
				}
			);

		group.MapGet("/{id:int}",
			async Task<Results<Ok<DeviceCertificateSetting>, NotFound>> (int id, ICertificateRepository certificateRepository) =>
				await certificateRepository.FindAsync(id) is { } value
					? TypedResults.Ok(value)
					: TypedResults.NotFound()
		);

		group.MapPost("", async Task<Results<Created<DeviceCertificateSetting>, BadRequest>> (DeviceCertificateSettingDto value, ICertificateRepository certificateRepository) =>
		{
			var result = await certificateRepository.AddAsync(value.ToEntity());
			// A null from AddAsync is reported as a 400 with no body text.
			if (result is null) return TypedResults.BadRequest();
			return TypedResults.Created($"api/certificate-settings/{result.DeviceId}", result);
		});

		group.MapPut("/{id:int}", async Task<Results<NotFound, NoContent, BadRequest>> (int id, DeviceCertificateSettingDto value, ICertificateRepository certificateRepository) =>
		{
			// A route id that differs from the body's DeviceId is rejected before any repository
			// call is made.
			if (id != value.DeviceId) return TypedResults.BadRequest();

			return await certificateRepository.UpdateAsync(value.ToEntity()) ? TypedResults.NoContent() : TypedResults.NotFound();
		});

		group.MapDelete("/{id:int}",
			async Task<Results<NoContent, NotFound>> (int id, ICertificateRepository certificateRepository) =>
				await certificateRepository.DeleteAsync(id) ? TypedResults.NoContent() : TypedResults.NotFound());
		return app;
	}
}
