namespace DeviceManagerServer.Repository.Exceptions;
/// <summary>
/// Exception thrown when an entity to be added already exists in the database.
/// This database is most likely the default Database with the Acess Control List.
/// </summary>
public class EntityAlreadyExistsException : Exception
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public EntityAlreadyExistsException(string message) : base(message)
    { }
}
