// Stand-in for the maker's CA.Core library: IOnlineHelpService, the online manual, written from its callers.
using System;
using System.Threading.Tasks;

namespace CA.Core.Help
{
    public interface IOnlineHelpService
    {
        Uri OnlineManualUri { get; }

        /// <summary>
        /// Opens the online manual in the browser; false when it could not be opened.
        /// </summary>
        Task<bool> TryOpenOnlineManualAsync();
    }
}
