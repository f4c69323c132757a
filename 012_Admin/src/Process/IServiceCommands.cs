using System;
using System.ServiceProcess;
using Admin.Data;

namespace Admin.Process
{
    /// <summary>
    /// Service status and the commands handed to the console helper.
    /// </summary>
    public interface IServiceCommands
    {
        ServiceControllerStatus GetServiceStatus();

        void Start(EventHandler<ServiceProcessEventArgs> callback);

        void Stop(EventHandler<ServiceProcessEventArgs> callback);

        void Restart(EventHandler<ServiceProcessEventArgs> callback);

        void Save(ServerSettings serverSettings, WebServiceSettings webServiceSettings, EventHandler<ServiceProcessEventArgs> callback);
    }
}
