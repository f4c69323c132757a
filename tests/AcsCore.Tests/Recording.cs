/*
 * Serves as the stream provider, stream searcher and file-splitting strategy that
 * MultipleFileWriter needs, backed by files in a fresh temporary folder. When the writer asks for
 * a stream and no writer id is current, Current adds a FileEntry with a new id and the next
 * numbered base name shared by its media, index and metadata files. ResetStreams clears that id,
 * so the next request starts a new file. CreateWriter hooks the writer's start and stop events to
 * store each file's times, and the two searches pick files by those start times. Static helpers
 * build a repeatable synthetic stream of video and audio frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcsCore.MediaFileFormat;
using AcsCore.MediaFileFormat.Metadata;
using AcsCore.MediaFileFormat.Private;
using Axis.MediaStreaming;

namespace AcsCore.Tests
{
    /// <summary>
    /// Recording files in a temporary folder: hands out a new media/index/metadata file per file
    /// writer and finds them again by the times the writer reported for them.
    /// </summary>
    internal sealed class Recording : IRecordingStreamProvider, IRecordingStreamSearcher, IFileSplittingStrategy, IDisposable
    {
        /// <summary>
        /// Fixed UTC start of every synthetic stream; each frame time is an offset from it.
        /// </summary>
        public static readonly DateTime T0 = new DateTime(2026, 12, 14, 8, 0, 0, DateTimeKind.Utc);
        public static readonly IAxisMediaTypeService MediaTypes = new AxisMediaTypeService();

        private readonly List<FileEntry> files = new List<FileEntry>();

        /// <summary>
        /// With the default of long.MaxValue, ShouldSplitFile never returns true, so a recording
        /// stays in one file unless a test passes a smaller size.
        /// </summary>
        public Recording(long splitSize = long.MaxValue)
        {
            Folder = Path.Combine(Path.GetTempPath(), "acscore-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            SplitSize = splitSize;
        }

        /// <summary>
        /// Raised only by RequestRenewal, synchronously. With no subscriber, the ?. call does
        /// nothing.
        /// </summary>
        public event EventHandler<EventArgs> RenewalRequested;

        public string Folder { get; }

        public long SplitSize { get; }

        /// <summary>
        /// Null between files, and set by Current when the first stream of a new file is requested.
        /// </summary>
        public FileWriterId CurrentFileWriterId { get; private set; }

        public IReadOnlyList<FileEntry> Files => files;

        public static IMediaFileFormatHandler Handler => new MediaFileFormatHandler(new StoredFrameConversionService(MediaTypes));

        public static MediaFrame MediaType(bool withAudio = true)
        {
            var video = new AxisMediaType(MajorFormat.Video, VideoEncoding.H264, AudioEncoding.None, new Resolution(640, 480), 25);
            var audio = new AxisMediaType(MajorFormat.Audio, VideoEncoding.None, AudioEncoding.Aac, null, null);
            return withAudio ? MediaTypes.CreateMediaTypeFrame(video, audio) : MediaTypes.CreateMediaTypeFrame(video);
        }

        /// <summary>Video at 25 fps with a sync point every 10th frame, each followed by an audio frame.</summary>
        public static IEnumerable<MediaFrame> Frames(int videoFrames, int start = 0)
        {
            // For start 0 and 3 video frames, it yields six frames: video 0 at T0 (sync, 1000
            // bytes) with audio at T0+20 ms, video 1 at +40 ms with audio at +60 ms, then video 2
            // at +80 ms with audio at +100 ms.
            for (var i = start; i < start + videoFrames; i++)
            {
                var time = VideoTime(i);
                // Indexes 0, 10, 20 and so on are sync points and get 1000-byte payloads; all
                // other video frames get 100 bytes.
                var sync = i % 10 == 0;
                yield return new MediaFrame(MajorFormat.Video, sync, false, time, Payload(sync ? 1000 : 100, i));
                yield return new MediaFrame(MajorFormat.Audio, true, false, time.AddMilliseconds(20), Payload(32, i));
            }
        }

        /// <summary>
        /// 40 ms per frame is 25 fps; for example, index 10 falls at T0+400 ms.
        /// </summary>
        public static DateTime VideoTime(int i) => T0.AddMilliseconds(40 * i);

        /// <summary>
        /// Bytes count up from the seed and wrap through the byte cast: Payload(3, 254) gives 254,
        /// 255, 0. Frames therefore differ by index and can be compared by content.
        /// </summary>
        public static byte[] Payload(int length, int seed) => Enumerable.Range(0, length).Select(b => (byte)(b + seed)).ToArray();

        public MultipleFileWriter CreateWriter()
        {
            var writer = new MultipleFileWriter(this, this, MediaTypes, Handler);
            // Times are stored by writer id; Entry's Single throws if the writer reports an id
            // this provider never handed out.
            writer.FileWritingStarted += (s, e) => Entry(e.FileWriterId).Start = e.Timestamp;
            writer.FileWritingStopped += (s, e) => Entry(e.FileWriterId).Stop = e.Timestamp;
            return writer;
        }

        public void Record(IEnumerable<MediaFrame> frames)
        {
            var writer = CreateWriter();
            // Disposing wraps the writer's Dispose, so the using block still disposes the writer
            // when a Write or Stop throws.
            using (new Disposing(writer.Dispose))
            {
                writer.Start();
                writer.Write(MediaType());
                foreach (var frame in frames)
                {
                    writer.Write(frame);
                }

                writer.Stop();
            }
        }

        /// <summary>
        /// Each call opens a new read-write stream on the current file, creating the file if
        /// needed; the first call for a new file also creates its entry.
        /// </summary>
        public Stream ProvideMediaStream() => Open(Current().MediaPath);

        public Stream ProvideIndexStream() => Open(Current().IndexPath);

        public Stream ProvideMetadataStream() => Open(Current().MetadataPath);

        public void RequestRenewal() => RenewalRequested?.Invoke(this, EventArgs.Empty);

        public void ResetStreams() => CurrentFileWriterId = null;

        /// <summary>
        /// Splits only once the position is strictly past SplitSize.
        /// </summary>
        public bool ShouldSplitFile(IMediaFormatWriter writer) => writer.CurrentPosition > SplitSize;

        public RecordingStreamPair TryGetRecordingStreamPair(DateTime timestamp)
        {
            // Takes the last file, in creation order, that has started at or before the timestamp;
            // files with no start yet are skipped. With starts at 08:00:00 and 08:00:01, a
            // timestamp of 08:00:00.5 finds the first file.
            var file = files.Where(f => f.Start != null && f.Start <= timestamp).LastOrDefault();
            return file == null ? null : Pair(file);
        }

        public RecordingStreamPair TryGetContinuedRecordingStreamPair(DateTime timestamp, DateTime stopTime)
        {
            // Takes the first file that starts strictly after the timestamp and no later than
            // stopTime, which is the file that continues a playback.
            var file = files.FirstOrDefault(f => f.Start != null && f.Start > timestamp && f.Start <= stopTime);
            return file == null ? null : Pair(file);
        }

        public void Dispose()
        {
            try
            {
                // An IOException, for example from a file still held open, is ignored so that
                // cleanup never fails a test; the folder may then stay behind.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Opens only the media and index files, read-only; the caller owns both streams.
        /// </summary>
        private static RecordingStreamPair Pair(FileEntry file) =>
            new RecordingStreamPair(File.OpenRead(file.MediaPath), File.OpenRead(file.IndexPath));

        private static Stream Open(string path) => new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);

        private FileEntry Current()
        {
            if (CurrentFileWriterId == null)
            {
                CurrentFileWriterId = FileWriterId.NewId();
                // The base name is the file count before adding, in three digits, so the first
                // file is 000 and the next is 001.
                var name = Path.Combine(Folder, files.Count.ToString("D3"));
                files.Add(new FileEntry(CurrentFileWriterId, name));
            }

            return Entry(CurrentFileWriterId);
        }

        /// <summary>
        /// Single throws when no entry, or more than one, has the id.
        /// </summary>
        private FileEntry Entry(FileWriterId id) => files.Single(f => f.Id.Equals(id));

        internal sealed class FileEntry
        {
            public FileEntry(FileWriterId id, string name)
            {
                Id = id;
                MediaPath = name + MediaFileFormatConstants.DefaultFileNameSuffix;
                IndexPath = name + IndexFileFormatHandler.DefaultFileNameSuffix;
                MetadataPath = name + MetadataFileFormatHandler.DefaultFileNameSuffix;
            }

            public FileWriterId Id { get; }

            public string MediaPath { get; }

            public string IndexPath { get; }

            public string MetadataPath { get; }

            public DateTime? Start { get; set; }

            public DateTime? Stop { get; set; }
        }
    }
}
