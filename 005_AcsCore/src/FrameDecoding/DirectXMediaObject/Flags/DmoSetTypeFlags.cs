using System;

namespace AcsCore.FrameDecoding.DirectXMediaObject.Flags
{
    /// <summary>
    /// Specifies flags for setting type.
    /// </summary>
    [Flags]
    public enum DmoSetTypeFlags
    {
        /// <summary>
        /// Only the values declared here are passed to SetInputType and SetOutputType; TestOnly
        /// leaves the current type unchanged.
        /// </summary>
        None = 0,

        // Test whether the type is acceptable without actually setting it.
        TestOnly = 1,

        // Clear the connection instead of setting a type.
        // This flag enables a single input stream to disconnect from an upstream
        // output stream after a type is set on both.
        Clear = 2
    }
}
