// Stand-in for the maker's Server library: IServerController, written from its callers (the service that wraps it).
namespace Server.Common
{
    public interface IServerController
    {
        void StartInWindowsServiceMode();

        void StopServer(bool restart);

        void Resume();
    }
}
