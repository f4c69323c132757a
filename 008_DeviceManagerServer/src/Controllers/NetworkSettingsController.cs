/*
 * Maps create, read, update and delete endpoints under api/network-setting onto an
 * INetworkSettingsRepository, with settings keyed by integer device id. Incoming NetworkSettingDto
 * values are converted with ToEntity before they reach the repository. Responses return
 * DeviceNetworkSetting entities. A null or false repository result becomes a 400 or 404 response.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.OpenApi;
using System.ComponentModel.DataAnnotations;

namespace DeviceManagerServer.Controllers;

public static class NetworkSettingsController
{
	public static WebApplication RegisterNetworkSettingsApi(this WebApplication app)
	{
		RouteGroupBuilder api = app.MapGroup("api/network-setting")
			.WithTags("Network Settings");

		// Get all network settings
		api.MapGet("", async (INetworkSettingsRepository networkSettingsRepository) =>
		{
			IEnumerable<DeviceNetworkSetting> devices = await networkSettingsRepository.GetAsync();
			return TypedResults.Ok(devices);
		});

		// Get a network setting by device id
		api.MapGet("/{id:int}", async Task<Results<Ok<DeviceNetworkSetting>, NotFound>> (int id, INetworkSettingsRepository networkSettingsRepository) =>
		{
			DeviceNetworkSetting? device = await networkSettingsRepository.FindAsync(id);

			return device is not null ? TypedResults.Ok(device) : TypedResults.NotFound();
		});

		// Add a network setting
		api.MapPost("", async Task<Results<Created<DeviceNetworkSetting>, BadRequest>> ([FromForm] NetworkSettingDto value, INetworkSettingsRepository networkSettingsRepository) =>
		{
			DeviceNetworkSetting? device = await networkSettingsRepository.AddAsync(value.ToEntity());

			// A null from AddAsync is answered with 400 here, not with the 409 that the key-value
			// API uses.
			if (device is null)
			{
				return TypedResults.BadRequest();
			}

			return TypedResults.Created($"api/network-setting/{device.DeviceId}", device);
		}).DisableAntiforgery(); // the server hands out no anti-forgery token, and callers sign in with Negotiate

		// Update a network setting at the given id
		api.MapPut("/{id:int}", async Task<Results<NotFound, NoContent, BadRequest>> (int id, NetworkSettingDto value, INetworkSettingsRepository networkSettingsRepository) =>
		{
			// The route id must equal the DTO's DeviceId, so a PUT cannot write settings under
			// another device's id. A mismatch is rejected before any conversion or repository
			// call.
			if (id != value.DeviceId)
				return TypedResults.BadRequest();

			return await networkSettingsRepository.UpdateAsync(value.ToEntity()) ? TypedResults.NoContent() : TypedResults.NotFound();
		});

		// Delete a network setting
		api.MapDelete("/{id:int}", async Task<Results<NoContent, NotFound>> (int id, INetworkSettingsRepository networkSettingsRepository) =>
		{
			// DeleteAsync reports through its boolean whether a setting existed for the id, which
			// decides between 204 and 404.
			return await networkSettingsRepository.DeleteAsync(id) ? TypedResults.NoContent() : TypedResults.NotFound();
		});


		return app;
	}
}
