/*
 * Exception that can be created with or without a custom message.
 */
namespace DeviceManagerServer.Repository.Exceptions;

public class EntityMissingException : Exception
{
    public EntityMissingException() { }

    public EntityMissingException(string message) : base(message) { }
}
