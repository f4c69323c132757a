using System;

namespace AcsCore.FrameDecoding
{
    /// <summary>
    /// DirectShow media subtype identifiers (the Windows SDK's MEDIASUBTYPE_* values).
    /// </summary>
    public static class MediaSubtypes
    {
        /// <summary>MEDIASUBTYPE_RGB32.</summary>
        public static readonly Guid Rgb32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
    }
}
