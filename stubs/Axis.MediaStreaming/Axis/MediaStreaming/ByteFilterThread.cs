// Stand-in for the maker's Axis.MediaStreaming library: ByteFilterThread, written from AcsCore's callers.
using System.Threading;

namespace Axis.MediaStreaming
{
    /// <summary>Plain stand-in: reads byte blocks from Input and writes them to Output on its own
    /// thread until the input ends (empty block) or Stop is called.</summary>
    public class ByteFilterThread : IFilterThread
    {
        private Thread thread;
        private volatile bool stopRequested;

        public ByteFilterThread(ThreadPriority priority)
        {
            Priority = priority;
        }

        public ThreadPriority Priority { get; }

        public string ThreadName { get; set; }

        /// <summary>The connection the bytes come from.</summary>
        public object Source { get; set; }

        public IByteReadFilter Input { get; set; }

        public IWriteFilter<byte[]> Output { get; set; }

        public void Start()
        {
            stopRequested = false;
            Input.Start();
            Output.Start();
            thread = new Thread(Run) { Name = ThreadName, Priority = Priority, IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            stopRequested = true;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }

            thread = null;
        }

        private void Run()
        {
            try
            {
                while (!stopRequested)
                {
                    var bytes = Input.Read();
                    if (bytes == null || bytes.Length == 0)
                    {
                        break;
                    }

                    Output.Write(bytes);
                }
            }
            catch (MediaException)
            {
                // The stream ended with an error; the output is stopped below.
            }

            Output.Stop();
        }
    }
}
