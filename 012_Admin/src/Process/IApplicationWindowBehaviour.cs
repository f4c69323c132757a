namespace Admin.Process
{
    public interface IApplicationWindowBehaviour
    {
        void AllowSetForegroundWindow();
    }
}
