namespace DeviceManagerServer.Repository.Exceptions;
/// <summary>
/// Exception thrown when an Entity is missing in the database. 
/// This database is most likely the default Database with the Acess Control List.
/// </summary>
public class EntityMissingException : Exception
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public EntityMissingException()
    { }
}
