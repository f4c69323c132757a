/*
 * Maps VapixProperty endpoints under api/vapix-property to list, fetch, add, update and delete
 * properties through the injected repository. Records are addressed by DeviceId in routes and in
 * the Location header. Creation accepts a VapixPropertyDto and converts it to an entity before
 * saving, while update binds the entity type directly from the body. Repository results of null or
 * false become 400 or 404.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Controllers.Dtos;

namespace DeviceManagerServer.Controllers;

public static class VapixPropertiesController
{
    public static WebApplication RegisterVapixPropertiesApi(this WebApplication app)
    {

        RouteGroupBuilder group = app
            .MapGroup("api/vapix-property")
            .WithTags("Vapix Property");

        // Get all VapixProperty objects
        group.MapGet("", async (IVapixPropertiesRepository vapixPropertiesRepository) =>
        {
            // The list is returned as is, so an empty collection is still a 200 response.
            IEnumerable<VapixProperty> devices = await vapixPropertiesRepository.GetAsync();
            return TypedResults.Ok(devices);
        });

        // Get the VapixProperty object matching the given id
        group.MapGet("/{id:int}", async Task<Results<Ok<VapixProperty>, NotFound>> 
            (int id, IVapixPropertiesRepository vapixPropertiesRepository) => {
            VapixProperty? vapixProperty = await vapixPropertiesRepository.FindAsync(id);
            // A null lookup result means no property for that id and becomes 404.
            return vapixProperty is not null ? TypedResults.Ok(vapixProperty) : TypedResults.NotFound();
        });

        // Add a new VapixProperty to the database
        group.MapPost("", async Task<Results<Created<VapixProperty>, BadRequest>> 
            (VapixPropertyDto value, IVapixPropertiesRepository vapixPropertiesRepository) => {

            // The DTO is converted with ToEntity before saving; a null result from AddAsync is
            // treated as a failed insert.
            VapixProperty? vapixProperty = await vapixPropertiesRepository.AddAsync(value.ToEntity());
            if (vapixProperty is null)
            {
                return TypedResults.BadRequest();
            }
            // The Location uses DeviceId, the same key the id routes use.
            return TypedResults.Created($"api/vapix-property/{vapixProperty.DeviceId}", vapixProperty);
        });

        // Update a VapixProperty
        group.MapPut("/{id:int}", async Task<Results<NotFound, NoContent, BadRequest>> (int id, VapixProperty value, 
            IVapixPropertiesRepository vapixPropertiesRepository) => {

            // A route id different from the body's DeviceId is rejected with 400 before the
            // repository is called.
            if (id != value.DeviceId)
            {
                return TypedResults.BadRequest();
            }

            bool isChanged = await vapixPropertiesRepository.UpdateAsync(value);
            // False from UpdateAsync is reported as 404.
            return isChanged ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        // Delete a VapixProperty 
        group.MapDelete("/{id:int}", async Task<Results<NoContent, NotFound>>
            (int id, IVapixPropertiesRepository vapixPropertiesRepository) =>
            {
                bool isChanged = await vapixPropertiesRepository.DeleteAsync(id);
                return isChanged ? TypedResults.NoContent() : TypedResults.NotFound();
            });

        return app;
    }
}
