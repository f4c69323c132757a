/*
 * Converts media frames to and from a versioned binary layout for stored media files. ReadFrame
 * picks a per-version reader that turns raw bytes into a StoredMediaFrame, and ToMediaFrame then
 * verifies its checksum and repairs data from older versions through the conversion service before
 * building a MediaFrame. In the other direction, ToStoredMediaFrame stamps a frame with
 * CurrentVersion and a checksum, and WriteFrame writes it in the Version4 layout. A frame must
 * pass through ToStoredMediaFrame before WriteFrame, because WriteFrame requires a checksum.
 */
using System;
using System.Globalization;
using System.IO;
using Axis.Core.Contracts;
using Axis.MediaStreaming;
using JetBrains.Annotations;

namespace AcsCore.MediaFileFormat.Private
{
   internal class MediaFileFormatHandler : IMediaFileFormatHandler
   {
      /// <summary>
      /// 104857600 is 100 * 1024 * 1024 bytes. The same cap limits declared lengths on read, before
      /// any buffer is allocated, and data size on write.
      /// </summary>
      private static readonly int MaxAllowedFrameSize = 104857600; // Max ~ 100MB

      private readonly IStoredFrameConversionService storedFrameConversionService;

      /// <summary>
      /// ToStoredMediaFrame stamps every new frame with this version, and WriteFrame's layout
      /// matches what ReadVersion4 reads back.
      /// </summary>
      public MediaFileFormatVersion CurrentVersion { get; } = MediaFileFormatVersion.Version4;

      /// <summary>
      /// Initializes a new instance of the <see cref="MediaFileFormatHandler"/> class.
      /// </summary>
      /// <param name="storedFrameConversionService">Helper converting of frames as in AAC HBR or video format change.</param>
      public MediaFileFormatHandler([NotNull] IStoredFrameConversionService storedFrameConversionService)
      {
         // Only ToMediaFrame uses this service, and only for frames of Version3 or earlier.
         this.storedFrameConversionService = storedFrameConversionService;
      }

      /// <inheritdoc />
      public MediaFrame ToMediaFrame(StoredMediaFrame storedMediaFrame, VideoEncoding videoEncoding, AudioEncoding audioEncoding)
      {
         // This starts as the stored bytes and may be replaced by a stripped copy below. The
         // checksum is always checked against the bytes as they were read, before any conversion.
         var mediaData = storedMediaFrame.Data;
         ThrowIfInvalidChecksum(storedMediaFrame, mediaData);

         // Media type frames from Version3 or earlier are rebuilt by the service and returned at
         // once. AAC ADTS audio from Version2 or earlier loses its 4-byte header. Newer frames
         // pass through unchanged.
         if (storedMediaFrame.Version <= MediaFileFormatVersion.Version3)
         {
            if (storedMediaFrame.MajorFormat == MajorFormat.AmMediaType)
            {
               return storedFrameConversionService.GetRepairedMediaTypeFrame(storedMediaFrame.Data);
            }

            // All three conditions must hold. Audio with another encoding, or Version3 audio,
            // keeps its bytes as stored.
            if (storedMediaFrame.Version <= MediaFileFormatVersion.Version2 &&
                storedMediaFrame.MajorFormat == MajorFormat.Audio &&
                audioEncoding == AudioEncoding.AacLcAdts)
            {
               mediaData = storedFrameConversionService.GetFrameDataWithoutAacHbrAuHeaderBytes(storedMediaFrame.Data);
            }
         }

         // Sync point, time and format come straight from the stored frame. Only the data can
         // differ from what was read.
         return new MediaFrame(storedMediaFrame.MajorFormat, storedMediaFrame.IsSyncPoint, false, storedMediaFrame.Time, mediaData);
      }

      /// <inheritdoc />
      public StoredMediaFrame ToStoredMediaFrame(MediaFrame frame)
      {
         // ThrowIfInvalidChecksum later checks this value against the frame's data and time.
         var checkSum = SimpleChecksumDigitalSignature.CalculateDigitalSignature(frame);
         return new StoredMediaFrame(CurrentVersion, frame.MajorFormat, frame.IsSyncPoint, frame.StartTime, checkSum, frame.GetData());
      }

      /// <inheritdoc />
      public int WriteFrame(StoredMediaFrame frame, BinaryWriter writer)
      {
         Parameter.RequiresNotNull(frame);
         Parameter.RequiresNotNull(writer);
         // Frames read from Version0 or Version1 have a null checksum, so they must go through
         // ToMediaFrame and ToStoredMediaFrame before they can be written.
         Parameter.Requires(frame.Checksum != null);

         // 4 version bytes (removed in new versions), 4 major format bytes, 1 boolean (syncpoint), 8 datetime bytes, 4 checksum bytes, 4 data length bytes.

         ThrowIfWriteMoreThanAllowedFrameSize(frame.Data);
         // The allowed formats are AmMediaType, Video and Audio, the same set ReadVersion4
         // accepts, so every written frame can be read back.
         CheckMajorFormat(frame.MajorFormat);

         try
         {
            // The layout is 4 bytes of major format, 1 byte of sync flag, 8 bytes of
            // DateTime.ToBinary, 4 bytes of checksum, 4 bytes of length, then the data. There is
            // no version prefix.
            writer.Write((uint)frame.MajorFormat);
            writer.Write(frame.IsSyncPoint);
            writer.Write(frame.Time.ToBinary());
            writer.Write((uint)frame.Checksum);
            writer.Write(frame.Data.Length);
            writer.Write(frame.Data);
         }
         catch (Exception e) when (e.IsNotFatal())
         {
            // Only non-fatal exceptions are wrapped. Part of the frame may already be in the
            // stream when this happens.
            throw new MediaException("Could not write media frame to file format.", e);
         }

         // The header is 4+1+8+4+4 = 21 bytes. A 1000-byte payload therefore returns 1021, the
         // number of bytes added to the stream.
         return 21 + frame.Data.Length;
      }

      /// <inheritdoc />
      public StoredMediaFrame ReadFrame(BinaryReader reader, MediaFileFormatVersion version)
      {
         Parameter.RequiresNotNull(reader);
         // The caller must pass the file's own version because the layouts differ. Version0 has an
         // extra leading 4 bytes. Version0 and Version1 have no checksum and a signed length.
         // Version2 and later add a checksum and an unsigned length.
         switch (version)
         {
            case MediaFileFormatVersion.Version0:
               return ReadVersion0(reader);
            case MediaFileFormatVersion.Version1:
               return ReadVersion1(reader);
            case MediaFileFormatVersion.Version2:
               return ReadVersion2(reader);
            case MediaFileFormatVersion.Version3:
               return ReadVersion3(reader);
            case MediaFileFormatVersion.Version4:
               return ReadVersion4(reader);
            default:
               // Any value outside Version0 to Version4 is rejected here rather than read with a
               // guessed layout.
               throw new UnsupportedVersionException(string.Format(CultureInfo.InvariantCulture, "Reading from media file version {0} is not supported.", version));
         }
      }

      private static StoredMediaFrame ReadVersion0([NotNull] BinaryReader reader)
      {
         // Note: Version 0 reads an "empty" version.

         int dataLength;
         MajorFormat majorFormat;
         bool isSyncPoint;
         DateTime time;
         byte[] data;
         StoredMediaFrame storedMediaFrame;
         try
         {
            // Version 0 frames begin with a 4 byte version field before the major format; it is
            // read and discarded to keep the stream aligned.
            reader.ReadUInt32();
            majorFormat = (MajorFormat)reader.ReadUInt32();
            isSyncPoint = reader.ReadBoolean();
            time = DateTime.FromBinary(reader.ReadInt64());
            dataLength = reader.ReadInt32();
            // A negative or oversized length is rejected before ReadBytes allocates a buffer for
            // it.
            if (dataLength < 0 || dataLength > MaxAllowedFrameSize)
            {
               throw new MediaException("Found invalid data length: {0}", dataLength);
            }

            // ReadBytes returns fewer bytes at end of stream instead of throwing, so a short read
            // is caught below.
            data = reader.ReadBytes(dataLength);
         }
         catch (IOException e)
         {
            // EndOfStreamException derives from IOException, so a header cut short also ends up as
            // a MediaException.
            throw new MediaException("Could not read media frame from file format.", e);
         }

         // Instantiate stored media frame in method reference. This ensures the classes returned from different ReadVersion* methods uses
         // the same code. This is handy when changing private properites and methods, thus all read from file is handled by the same IL.
         storedMediaFrame = new StoredMediaFrame(MediaFileFormatVersion.Version0, majorFormat, isSyncPoint, time, null, data);
         // A truncated payload fails here. The checksum is null for this version, so ToMediaFrame
         // skips verification.
         if (data.Length < dataLength)
         {
            throw new MediaException("Requested reading {0} bytes. Result was {1} bytes.", dataLength, data.Length);
         }

         return storedMediaFrame;
      }

      /// <summary>
      /// This layout is Version0 without the leading 4 bytes. The major format is not validated
      /// here.
      /// </summary>
      private static StoredMediaFrame ReadVersion1([NotNull] BinaryReader reader)
      {
         int dataLength;
         MajorFormat majorFormat;
         bool isSyncPoint;
         DateTime time;
         byte[] data;
         StoredMediaFrame storedMediaFrame;
         try
         {
            majorFormat = (MajorFormat)reader.ReadUInt32();
            isSyncPoint = reader.ReadBoolean();
            time = DateTime.FromBinary(reader.ReadInt64());
            dataLength = reader.ReadInt32();
            if (dataLength < 0 || dataLength > MaxAllowedFrameSize)
            {
               throw new MediaException("Found invalid data length: {0}", dataLength);
            }

            data = reader.ReadBytes(dataLength);
         }
         catch (IOException e)
         {
            throw new MediaException("Could not read media frame from file format.", e);
         }

         // Instantiate stored media frame in method reference. This ensures the classes returned from different ReadVersion* methods uses
         // the same code. This is handy when changing private properites and methods, thus all read from file is handled by the same IL.
         storedMediaFrame = new StoredMediaFrame(MediaFileFormatVersion.Version1, majorFormat, isSyncPoint, time, null, data);

         if (data.Length < dataLength)
         {
            throw new MediaException("Requested reading {0} bytes. Result was {1} bytes.", dataLength, data.Length);
         }

         return storedMediaFrame;
      }

      /// <summary>
      /// Version2 and Version3 read identically. Only the stamped version differs, and ToMediaFrame
      /// relies on it to decide whether to strip AAC headers.
      /// </summary>
      private static StoredMediaFrame ReadVersion2([NotNull] BinaryReader reader)
      {
         uint checksum;
         uint dataLength;
         MajorFormat majorFormat;
         bool isSyncPoint;
         DateTime time;
         byte[] data;
         StoredMediaFrame storedMediaFrame;

         try
         {
            majorFormat = (MajorFormat)reader.ReadUInt32();
            // The major format is validated first, so a misaligned or corrupt stream fails before
            // the rest of the header is trusted.
            CheckMajorFormatVersion3AndEarlier(majorFormat);

            isSyncPoint = reader.ReadBoolean();
            try
            {
               // DateTime.FromBinary throws ArgumentException for out-of-range tick values. It is
               // reported as an invalid time stamp.
               time = DateTime.FromBinary(reader.ReadInt64());
            }
            catch (ArgumentException e)
            {
               throw new MediaException("Found invalid time stamp.", e);
            }

            checksum = reader.ReadUInt32();
            dataLength = reader.ReadUInt32();
            // The length is unsigned, so no negative check is needed. The cap also keeps the int
            // cast below non-negative.
            if (dataLength > MaxAllowedFrameSize)
            {
               throw new MediaException("Found invalid data length: {0}", dataLength);
            }

            data = reader.ReadBytes((int)dataLength);
         }
         catch (IOException e)
         {
            throw new MediaException("Could not read media frame from file format.", e);
         }

         storedMediaFrame = new StoredMediaFrame(MediaFileFormatVersion.Version2, majorFormat, isSyncPoint, time, checksum, data);
         ThrowIfIncorrectDataLength(data, dataLength);
         return storedMediaFrame;
      }

      private static StoredMediaFrame ReadVersion3([NotNull] BinaryReader reader)
      {
         uint checksum;
         uint dataLength;
         MajorFormat majorFormat;
         bool isSyncPoint;
         DateTime time;
         byte[] data;

         StoredMediaFrame storedMediaFrame;
         try
         {
            majorFormat = (MajorFormat)reader.ReadUInt32();
            CheckMajorFormatVersion3AndEarlier(majorFormat);

            isSyncPoint = reader.ReadBoolean();
            try
            {
               time = DateTime.FromBinary(reader.ReadInt64());
            }
            catch (ArgumentException e)
            {
               throw new MediaException("Found invalid time stamp.", e);
            }

            checksum = reader.ReadUInt32();
            dataLength = reader.ReadUInt32();
            if (dataLength > MaxAllowedFrameSize)
            {
               throw new MediaException("Found invalid data length: {0}", dataLength);
            }

            data = reader.ReadBytes((int)dataLength);
         }
         catch (IOException e)
         {
            throw new MediaException("Could not read media frame from file format.", e);
         }

         storedMediaFrame = new StoredMediaFrame(MediaFileFormatVersion.Version3, majorFormat, isSyncPoint, time, checksum, data);
         ThrowIfIncorrectDataLength(data, dataLength);
         return storedMediaFrame;
      }

      /// <summary>
      /// This reader matches WriteFrame's layout exactly.
      /// </summary>
      private static StoredMediaFrame ReadVersion4([NotNull] BinaryReader reader)
      {
         uint checksum;
         uint dataLength;
         MajorFormat majorFormat;
         bool isSyncPoint;
         DateTime time;
         byte[] data;

         try
         {
            majorFormat = (MajorFormat)reader.ReadUInt32();
            // Version4 accepts a narrower set than earlier versions: Data and VideoEncoding frames
            // are rejected.
            CheckMajorFormat(majorFormat);

            isSyncPoint = reader.ReadBoolean();
            try
            {
               time = DateTime.FromBinary(reader.ReadInt64());
            }
            catch (ArgumentException e)
            {
               throw new MediaException("Found invalid time stamp.", e);
            }

            checksum = reader.ReadUInt32();
            dataLength = reader.ReadUInt32();
            if (dataLength > MaxAllowedFrameSize)
            {
               throw new MediaException("Found invalid data length: {0}", dataLength);
            }

            data = reader.ReadBytes((int)dataLength);
         }
         catch (IOException e)
         {
            throw new MediaException("Could not read media frame from file format.", e);
         }

         var storedMediaFrame = new StoredMediaFrame(MediaFileFormatVersion.Version4, majorFormat, isSyncPoint, time, checksum, data);
         ThrowIfIncorrectDataLength(storedMediaFrame.Data, dataLength);
         return storedMediaFrame;
      }

      private static void CheckMajorFormat(MajorFormat majorFormat)
      {
         // Frames written by WriteFrame and read by ReadVersion4 share this one list.
         if (majorFormat != MajorFormat.AmMediaType && majorFormat != MajorFormat.Video && majorFormat != MajorFormat.Audio)
         {
            throw new MediaException("Invalid MajorFormat found: {0}", majorFormat);
         }
      }


      private static void CheckMajorFormatVersion3AndEarlier(MajorFormat majorFormat)
      {
         // Every format accepted by CheckMajorFormat is accepted here, plus Data and
         // VideoEncoding.
         if (majorFormat != MajorFormat.Data &&
             majorFormat != MajorFormat.Video &&
             majorFormat != MajorFormat.VideoEncoding &&
             majorFormat != MajorFormat.Audio &&
             majorFormat != MajorFormat.AmMediaType)
         {
            throw new MediaException("Invalid MajorFormat found: {0}", majorFormat);
         }
      }

      private static void ThrowIfIncorrectDataLength(byte[] frameData, uint dataLength)
      {
         // ReadBytes never returns more than it was asked for, so only a short read can fail this
         // check.
         if (frameData.Length < dataLength)
         {
            throw new MediaException("Requested reading {0} bytes frame data. Result was {1} bytes.", dataLength, frameData.Length);
         }
      }

      private static void ThrowIfWriteMoreThanAllowedFrameSize(byte[] frameData)
      {
         // Write uses the same cap as read, so an oversized frame is refused before any byte is
         // written.
         if (frameData.Length > MaxAllowedFrameSize)
         {
            throw new MediaException("Tried to write frame of size {0}. Maximum allowed size is {1}", frameData.Length, MaxAllowedFrameSize);
         }
      }

      private static void ThrowIfInvalidChecksum([NotNull] StoredMediaFrame storedMediaFrame, byte[] data)
      {
         // Frames without a checksum, from Version0 and Version1, are accepted unverified. Only an
         // Invalid result throws; any other result lets the frame through.
         if (storedMediaFrame.Checksum != null)
         {
            var result = SimpleChecksumDigitalSignature.VerifyDigitalSignature(data, storedMediaFrame.Time, storedMediaFrame.Checksum.Value);
            if (result == DigitalSignatureResult.Invalid)
            {
               throw new MediaException("Found invalid digital signature.");
            }
         }
      }
   }
}
