/*
 * Device error for malformed XML, with or without a caller-supplied message.
 */
namespace DeviceManagerServer.Domain.Device
{
	public class MalformedXmlException : DeviceException
	{
		public MalformedXmlException()
		{

		}

		public MalformedXmlException(string message) : base(message) { }
	}
}
