using System;

namespace AcsCore.VapixMediaStreaming
{
    /// <summary>
    /// Enum representing the different protocol schemes supported by the camera
    /// </summary>
    public enum SchemaMode
    {
        /// <summary>
        /// Http scheme
        /// </summary>
        Http,
        /// <summary>
        /// Https scheme
        /// </summary>
        Https

    }
}
