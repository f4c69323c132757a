namespace Admin.Process
{
    /// <summary>
    /// The running application, brought to the front when a further copy is started.
    /// </summary>
    public interface IActivateApplication
    {
        void Activate();
    }
}
