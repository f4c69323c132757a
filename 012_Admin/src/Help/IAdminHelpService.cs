namespace Admin.Help
{
    public interface IAdminHelpService
    {
        /// <summary>
        /// Program.Run calls this once at startup, before the main window is created.
        /// </summary>
        void RegisterHelpCommandHandler();
    }
}
