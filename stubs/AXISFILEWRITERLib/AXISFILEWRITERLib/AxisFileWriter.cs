// Stand-in for the maker's AXISFILEWRITERLib COM type library: AxisFileWriter, written from AcsCore's callers (AsfWriter).

namespace AXISFILEWRITERLib
{
    /// <summary>The file writer object's interface. The COM class is created from its CLSID by the
    /// caller; no such class exists on this machine, so only the interface stands here.</summary>
    public interface AxisFileWriter
    {
        bool AddSignature { get; set; }

        string SignaturePassword { get; set; }

        int Options { get; set; }

        IAxisAttributeStore AttributeStore { get; }

        bool CheckRecordingCapability();

        void BeginRecord(string fileName, byte[] mediaType);

        void WriteStreamSample(ushort streamNumber, ulong sampleTime, uint flags, byte[] sample);

        void EndRecording();
    }
}
