/*
 * Declares the managed side of the DirectX Media Object interface. Because of PreserveSig, each
 * method returns its HRESULT as an int, so failures show up as negative values rather than
 * exceptions. Members form the vtable in declaration order. A client sets the input and output
 * types, allocates streaming resources, then alternates ProcessInput with ProcessOutput.
 */
using System.Reflection;
using AcsCore.FrameDecoding.DirectXMediaObject.Flags;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace AcsCore.FrameDecoding.DirectXMediaObject
{
    /// <summary>
    /// Interface for IMediaObject. Used for communication with the DMO.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [Guid("D8AD0F58-5494-4102-97C5-EC798E59BCF4")]
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    public interface IMediaObject
    {
        /// <summary>
        /// The stream counts come back through the out parameters. Stream indices passed to the
        /// other methods run from 0 to that count minus one.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetStreamCount(out int inputStreams, out int outputStreams);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetInputStreamInfo(int inputStreamIndex, out DmoInputStreamInfoFlags inputStreamInfoType);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetOutputStreamInfo(int outputStreamIndex, out DmoOutputStreamInfoFlags outputStreamInfoType);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetInputType(int inputStreamIndex, int typeIndex, [Out] AmMediaType inputType);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetOutputType(int outputStreamIndex, int typeIndex, [Out] AmMediaType outputType);
        /// <summary>
        /// LPStruct passes a pointer to the media type. With DmoSetTypeFlags.TestOnly the type is
        /// only checked, not set.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetInputType(int inputStreamIndex, [MarshalAs( UnmanagedType.LPStruct ), In] AmMediaType inputType, DmoSetTypeFlags setTypeFlags);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetOutputType(int outputStreamIndex, [MarshalAs( UnmanagedType.LPStruct ), In] AmMediaType outputType, DmoSetTypeFlags setTypeFlags);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetInputCurrentType(int inputStreamIndex, [Out] AmMediaType inputType);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetOutputCurrentType(int outputStreamIndex, [Out] AmMediaType outputType);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetInputSizeInfo(uint inputStreamIndex, out uint size, out uint maxLookahead, out uint alignment);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetOutputSizeInfo(uint outputStreamIndex, out uint size, out uint alignment);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetInputMaxLatency(int inputStreamIndex, out long maxLatency);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetInputMaxLatency(int inputStreamIndex, long maxLatency);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int Flush();
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int Discontinuity(int inputStreamIndex);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int AllocateStreamingResources();
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int FreeStreamingResources();
        /// <summary>
        /// AcceptData in the result tells whether ProcessInput can take more data on that stream
        /// now.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetInputStatus(int inputStreamIndex, out DmoInputStatusFlags inputStatusType);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int ProcessInput(int inputStreamIndex, IMediaBuffer inputBuffer, DmoInputDataBufferFlags inputBufferType, long timestamp, long timelength);
        /// <summary>
        /// SizeParamIndex=1 makes the marshaller take the array length from outputBufferCount, so
        /// passing 1 with a one-element array marshals exactly that entry. In, Out copies status,
        /// timestamp and timelength back into the structs. InComplete in status means another call
        /// is needed to drain the remaining output.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int ProcessOutput(DmoProcessOutputFlags outputType, int outputBufferCount, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] DmoOutputDataBuffer[] outBufs, out int status );
        /// <summary>
        /// The bool crosses as a 4-byte Win32 BOOL.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int Lock([MarshalAs( UnmanagedType.Bool)] bool acquireLock);
    }
}
