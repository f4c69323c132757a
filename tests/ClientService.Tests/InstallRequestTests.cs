/*
 * Tests install requests at two levels. InstallHandler.HandleRequest turns a request line and a
 * signature-check flag into a reply line. Communication.SendRequest carries one line over a named
 * pipe and reads one line back. The pipe test puts its own server on the same pipe name, and that
 * server reads the request and answers it through HandleRequest.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using ClientService.Private;
using Xunit;

namespace ClientService.Tests
{
    /// <summary>
    /// Install requests ("INSTALL: path;args") as the service parses and answers them, run under Mono.
    /// </summary>
    public class InstallRequestTests
    {
        // The pipe name Communication uses.
        private const string PipeName = "4ad46fc4-df19-4e80-af7e-0ceb6f346dfd";

        /// <summary>
        /// The cases cover a lower-case keyword that is accepted, a shell that fails the signature
        /// check when verify is true, a path that does not exist, a request with no ";" before the
        /// arguments, and an unknown keyword that is echoed in the error.
        /// </summary>
        [Theory]
        [InlineData("install: /bin/sh;-c \"exit 0\"", false, "EXITCODE: 0")]
        [InlineData("INSTALL: /bin/sh;-c \"exit 3\"", true, "ERROR:  SIGNATURE: Signature failed to be verified /bin/sh")]
        [InlineData("INSTALL: /nonexistent/setup.exe;/quiet", true, "ERROR: ")]
        [InlineData("INSTALL: /bin/sh", false, "ERROR: ")]
        [InlineData("REMOVE: /bin/sh;", true, "ERROR: Unknown request REMOVE: /bin/sh;")]
        public void The_handler_runs_only_well_formed_requests_and_answers_the_exit_code(string request, bool verify, string expected)
        {
            // StartsWith allows error texts to carry more detail after the expected prefix.
            Assert.StartsWith(expected, InstallHandler.HandleRequest(request, verify));
        }

        [Fact]
        public async Task A_request_sent_over_the_pipe_gets_the_installer_exit_code_back()
        {
            // Communication's own server pipe carries an access-control list, which Mono refuses
            // (PlatformNotSupportedException); this end answers as HandleRequest does, without it.
            using (var server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1))
            {
                // The server end runs on another task because WaitForConnection blocks until
                // SendRequest connects.
                Task<string> serving = Task.Run(() =>
                {
                    server.WaitForConnection();
                    string request = new StreamReader(server, Encoding.UTF8).ReadLine();
                    string response = InstallHandler.HandleRequest(request, false);
                    var writer = new StreamWriter(server, Encoding.UTF8);
                    writer.WriteLine(response);
                    // StreamWriter buffers its output, so without Flush the reply line would not
                    // reach the client while it waits to read.
                    writer.Flush();
                    return request;
                });

                string answer = Communication.SendRequest("INSTALL: /bin/sh;-c \"exit 5\"");

                Assert.Equal("EXITCODE: 5", answer);
                // Awaiting the server task gives the request exactly as it arrived, which shows
                // that the line crossed the pipe intact.
                Assert.Equal("INSTALL: /bin/sh;-c \"exit 5\"", await serving);
            }
        }

        [Fact]
        public void Without_a_running_service_the_request_times_out()
        {
            Assert.Throws<TimeoutException>(() => Communication.SendRequest("INSTALL: /bin/sh;"));
        }
    }
}
