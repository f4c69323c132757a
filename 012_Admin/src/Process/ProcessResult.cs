/*
 * Carries a single flag that is true only when a started process exited with code 0.
 */
namespace Admin.Process
{
    public class ProcessResult
    {
        public ProcessResult(bool isSuccessful)
        {
            IsSuccessful = isSuccessful;
        }

        public bool IsSuccessful { get; private set; }
    }
}
