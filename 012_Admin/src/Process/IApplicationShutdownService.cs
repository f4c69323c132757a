namespace Admin.Process
{
    public interface IApplicationShutdownService
    {
        void Start();
    }
}
