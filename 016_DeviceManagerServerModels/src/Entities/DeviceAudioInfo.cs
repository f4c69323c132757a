namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>DeviceAudioInfo</c>
    /// </summary>
    public class DeviceAudioInfo
    {
        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>Sourcecount</c>
        /// </summary>
        public int? Sourcecount { get; set; }

        /// <summary>
        /// Represents Column: <c>Hasaudio</c>
        /// </summary>
        public bool? Hasaudio { get; set; }

        /// <summary>
        /// Unlike most detail navigations this is declared non-null, since DeviceId is a required
        /// int here. Device does not expose a matching navigation back to this entity.
        /// </summary>
        public virtual Device Device { get; set; } = null!;
    }
}
