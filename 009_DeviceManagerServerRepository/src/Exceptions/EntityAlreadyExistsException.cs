/*
 * Exception that requires a caller-supplied message, passed on to the base Exception.
 */
namespace DeviceManagerServer.Repository.Exceptions;

public class EntityAlreadyExistsException : Exception
{
    public EntityAlreadyExistsException(string message)
        : base(message) { }
}
