/*
 * Contract: run a file with an argument string and get back an int.
 */
namespace ClientService
{
	public interface IClientInstaller
	{
		int Run(string filePath, string arguments);
	}
}
