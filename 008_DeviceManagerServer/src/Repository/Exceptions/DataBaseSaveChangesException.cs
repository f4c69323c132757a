namespace DeviceManagerServer.Repository.Exceptions;
/// <summary>
/// Exception thrown when the changes made to the DbContext cannot be saved to the database.
/// This database is most likely the default Database with the Acess Control List.
/// </summary>
public class DatabaseSaveChangesException : Exception
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public DatabaseSaveChangesException()
    { }
}
