/*
 * A job id paired with its typed results.
 */
namespace DeviceManagerServer.Controllers.Response;

public record JobResponse<T>(Guid Id, ICollection<JobResultResponse<T>> Results);
