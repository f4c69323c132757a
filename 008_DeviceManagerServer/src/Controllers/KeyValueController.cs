/*
 * Maps create, read, update and delete HTTP endpoints under api/key-value onto an
 * IKeyValueRepository resolved for each request. Entries are addressed by their string Key. Each
 * handler makes one repository call and turns a null or false result into a 404 or 409 response,
 * keeping no state of its own.
 */
using DeviceManagerServer.Models;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.OpenApi;
using System.Threading.RateLimiting;

namespace DeviceManagerServer.Controllers;

public static class KeyValueController
{
	public static WebApplication RegisterKeyValueApi(this WebApplication app)
	{
		RouteGroupBuilder api = app.MapGroup("api/key-value")
			.WithTags("Key Value");

		// Get all values
		api.MapGet("", async (IKeyValueRepository repository) =>
		{
			IEnumerable<KeyValue> keyKeyValues = await repository.GetAsync();
			return TypedResults.Ok(keyKeyValues);
		});

		// Get a value by id
		api.MapGet("/{id}", async Task<Results<Ok<KeyValue>, NotFound>> (string id, IKeyValueRepository repository) =>
		{
			KeyValue? keyKeyValue = await repository.FindAsync(id);
			return keyKeyValue is not null ? TypedResults.Ok(keyKeyValue) : TypedResults.NotFound();
		});

		// Add a value
		api.MapPost("", async Task<Results<Created<KeyValue>, Conflict>> (KeyValue value, IKeyValueRepository repository) =>
		{
			KeyValue? addedValue = await repository.AddAsync(value);

			// A null from AddAsync is answered with 409 Conflict. Otherwise the Location header is
			// built from the new entry's Key, which the {id} routes below take as their id.
			return addedValue is not null ? TypedResults.Created($"api/key-value/{addedValue.Key}", addedValue) : TypedResults.Conflict();
		});

		// Update a value
		api.MapPut("/{id}", async Task<Results<NotFound, NoContent, BadRequest>> (string id, KeyValue value, IKeyValueRepository repository) =>
		{
			// The route id and the body's Key must be equal, so a PUT cannot update an entry other
			// than the one the URL names. A mismatch gets 400 before the repository is called.
			if (id != value.Key)
				return TypedResults.BadRequest();

			return await repository.UpdateAsync(value) ? TypedResults.NoContent() : TypedResults.NotFound();
		});

		// Delete a value
		api.MapDelete("/{id}", async Task<Results<NoContent, NotFound>> (string id, IKeyValueRepository repository) =>
		{
			return await repository.DeleteAsync(id) ? TypedResults.NoContent() : TypedResults.NotFound();
		});

		return app;
	}
}
