/*
 * Holds an immutable copy of one API-list entry, built from its JSON counterpart in
 * GetApiListAsync. All five strings pass through unchanged and are null when the device omits
 * them.
 */
namespace DeviceCommunication.Service.ApiDiscovery
{
    public class GetApiListResponseApiListItem
    {
        public GetApiListResponseApiListItem(string id, string version, string status, string docLink, string name)
        {
            Id = id;
            Version = version;
            Status = status;
            DocLink = docLink;
            Name = name;
        }

        public string Id { get; }
        public string Version { get; }
        public string Status { get; }
        public string DocLink { get; }
        public string Name { get; }
    }
}
