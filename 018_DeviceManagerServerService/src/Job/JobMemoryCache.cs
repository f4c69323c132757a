/*
 * Subclass of MemoryCache with no added behaviour, so a job cache can be registered and injected
 * as its own type.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace DeviceManagerServer.Service.Job;

public class JobMemoryCache : MemoryCache
{
    public JobMemoryCache(IOptions<MemoryCacheOptions> optionsAccessor) : base(optionsAccessor)
    {
    }

    public JobMemoryCache(IOptions<MemoryCacheOptions> optionsAccessor, ILoggerFactory loggerFactory) : base(optionsAccessor, loggerFactory)
    {
    }
}
