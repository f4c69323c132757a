/*
 * Generates H.264 video and AAC audio frames and records them into size-limited files in a
 * temporary folder. It then plays the recording back from a mid-point and sends the same frames
 * live through a splitter to two readers, printing a summary of what each read. FileFolder is the
 * state shared by recording and play-back. During recording it hands out file names per writer id
 * and notes each file's start time from the writer's started event. During play-back it answers
 * the reader's lookups by time. Record must therefore run before PlayBack, and the folder is
 * deleted in the finally block even if a step throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AcsCore.MediaFileFormat;
using AcsCore.MediaFileFormat.Metadata;
using AcsCore.MediaFileFormat.Private;
using AcsCore.MediaStreaming;
using Axis.MediaStreaming;

namespace AcsCore.Example
{
    /// <summary>
    /// Records a few seconds of made-up video and audio into rolling files, plays them back from a
    /// chosen time, and fans a live stream out to two readers; prints what it read.
    /// Usage: AcsCore.Example [video frames (default 50)] [file size limit in bytes (default 4000)]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Base time of every generated frame, so the printed times and the play-back start are the
        /// same on every run.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 12, 14, 8, 0, 0, DateTimeKind.Utc);

        private static int Main(string[] args)
        {
            var videoFrames = args.Length > 0 ? int.Parse(args[0]) : 50;
            var splitSize = args.Length > 1 ? long.Parse(args[1]) : 4000;
            var mediaTypes = new AxisMediaTypeService();
            var handler = new MediaFileFormatHandler(new StoredFrameConversionService(mediaTypes));
            // One media-type frame describes both streams. The 25 frames per second matches the 40
            // ms spacing that MakeFrames uses.
            var mediaType = mediaTypes.CreateMediaTypeFrame(
                new AxisMediaType(MajorFormat.Video, VideoEncoding.H264, AudioEncoding.None, new Resolution(1280, 720), 25),
                new AxisMediaType(MajorFormat.Audio, VideoEncoding.None, AudioEncoding.Aac, null, null));
            var frames = MakeFrames(videoFrames);

            // The "N" GUID format gives 32 hex digits without hyphens, so each run gets its own
            // empty folder.
            var folder = new FileFolder(Path.Combine(Path.GetTempPath(), "acscore-example-" + Guid.NewGuid().ToString("N")), splitSize);
            try
            {
                Record(folder, mediaTypes, handler, mediaType, frames);
                // With the default 50 frames this is 40 × (25 + 3) = 1120 ms after Start, which is
                // the time of video frame 28. Key frames fall on frames 20 and 30, so the first
                // frame printed shows which frame play-back really starts on and whether it is a
                // key frame.
                PlayBack(folder, mediaTypes, handler, Start.AddMilliseconds(40 * (videoFrames / 2 + 3)));
                FanOut(mediaTypes, mediaType, frames);
            }
            finally
            {
                Directory.Delete(folder.Path, true);
            }

            return 0;
        }

        private static List<MediaFrame> MakeFrames(int videoFrames)
        {
            var frames = new List<MediaFrame>();
            // Each step adds a video frame at 40·i ms and an audio frame 20 ms later, so the list
            // holds 2 × videoFrames frames in rising time order.
            for (var i = 0; i < videoFrames; i++)
            {
                var time = Start.AddMilliseconds(40 * i);
                // Every tenth video frame (0, 10, 20, …) is a key frame of 800 bytes; the others
                // have 120 bytes. Audio frames are always 40 bytes and always marked as sync
                // points.
                var isKeyFrame = i % 10 == 0;
                frames.Add(new MediaFrame(MajorFormat.Video, isKeyFrame, false, time, new byte[isKeyFrame ? 800 : 120]));
                frames.Add(new MediaFrame(MajorFormat.Audio, true, false, time.AddMilliseconds(20), new byte[40]));
            }

            return frames;
        }

        private static void Record(FileFolder folder, IAxisMediaTypeService mediaTypes, IMediaFileFormatHandler handler, MediaFrame mediaType, List<MediaFrame> frames)
        {
            // The folder serves both as the stream source and as the split rule, so its size limit
            // decides when a new file begins.
            var writer = new MultipleFileWriter(folder, folder, mediaTypes, handler);
            // Stores each file's start time in the folder. Without it the file's Start stays null
            // and the time lookups skip it.
            writer.FileWritingStarted += (s, e) => folder.Started(e.FileWriterId, e.Timestamp);
            writer.FileWritingStopped += (s, e) =>
                Console.WriteLine($"recorded file {folder.NameOf(e.FileWriterId)}: {e.VideoFrameCount} video frames up to {e.Timestamp:HH:mm:ss.fff}");
            writer.Start();
            // Sent before any content frame, because FileFormatWriter throws on video or audio
            // until a media-type frame has opened an index section.
            writer.Write(mediaType);
            frames.ForEach(writer.Write);
            // Stop comes before Dispose so that the last file is closed and its stopped event is
            // printed.
            writer.Stop();
            writer.Dispose();
        }

        private static void PlayBack(FileFolder folder, IAxisMediaTypeService mediaTypes, IMediaFileFormatHandler handler, DateTime from)
        {
            Console.WriteLine($"play back from {from:HH:mm:ss.fff}, video only:");
            // Audio is not requested, so the frames read are expected to be media types, video and
            // the end marker.
            var reader = new MultipleFileReader(folder, mediaTypes, handler) { IsAudioRequested = false };
            // A null end time leaves the interval open, so reading goes on to the end of the
            // recording.
            reader.SetTimeInterval(from, null);
            reader.Start();
            var read = new List<MediaFrame>();
            // The end-of-stream frame is added before the loop breaks, so read.Last() below is
            // always that frame.
            for (var frame = reader.Read(); ; frame = reader.Read())
            {
                read.Add(frame);
                if (frame.MajorFormat == MajorFormat.EndOfStream)
                {
                    break;
                }
            }

            reader.EndStreaming();
            reader.Dispose();
            var video = read.Where(f => f.MajorFormat == MajorFormat.Video).ToList();
            Console.WriteLine($"  media type: {string.Join(" | ", mediaTypes.GetMediaTypes(read[0]))}");
            Console.WriteLine($"  {video.Count} video frames, {video[0].StartTime:HH:mm:ss.fff} (key frame: {video[0].IsSyncPoint}) to {video.Last().StartTime:HH:mm:ss.fff}");
            Console.WriteLine($"  end: {read.Last().EndOfStreamDescription}");
        }

        private static void FanOut(IAxisMediaTypeService mediaTypes, MediaFrame mediaType, List<MediaFrame> frames)
        {
            Console.WriteLine("live fan-out to two readers:");
            using (var splitter = new MediaFrameSplitter(new FrameBuffer(), mediaTypes))
            {
                splitter.Start();
                // The first output is created before any frame is written, and its reader task
                // starts at once.
                var first = splitter.GetSplitterOutput(true, TimeSpan.FromSeconds(5));
                var readers = new List<Task<string>> { Task.Run(() => Describe("reader 1", first)) };
                splitter.Write(mediaType);
                // The count is always even (two frames per step), so half splits between pairs.
                // With 100 frames, half = 50, which covers video frames 0–24. The second half
                // starts at frame 25, which is not a key frame, and the late reader's report shows
                // what it received from that point.
                var half = frames.Count / 2;
                frames.Take(half).ToList().ForEach(splitter.Write);
                var second = splitter.GetSplitterOutput(true, TimeSpan.FromSeconds(5));
                readers.Add(Task.Run(() => Describe("reader 2 (joined late)", second)));
                frames.Skip(half).ToList().ForEach(splitter.Write);
                // Describe reads until an end-of-stream frame, so each Result below waits until
                // that output has delivered one.
                splitter.Stop();
                foreach (var reader in readers)
                {
                    Console.WriteLine("  " + reader.Result);
                }

                // The outputs are disposed after both reader tasks have finished and before the
                // using block disposes the splitter.
                first.Dispose();
                second.Dispose();
            }
        }

        private static string Describe(string name, IMediaFrameSplitterOutput output)
        {
            output.Start();
            var read = new List<MediaFrame>();
            MediaFrame frame;
            do
            {
                // The do-while adds the end-of-stream frame too, so frame holds it after the loop.
                frame = output.Read();
                read.Add(frame);
            }
            while (frame.MajorFormat != MajorFormat.EndOfStream);

            var video = read.Where(f => f.MajorFormat == MajorFormat.Video).ToList();
            return $"{name}: {read.Count(f => f.MajorFormat == MajorFormat.MediaType)} media type, {video.Count} video " +
                   $"({video.Count(f => f.PreRoll)} pre-roll) from {video[0].StartTime:HH:mm:ss.fff}, " +
                   $"{read.Count(f => f.MajorFormat == MajorFormat.Audio)} audio, end: {frame.EndOfStreamDescription}";
        }

        /// <summary>Hands out a media and an index file per file writer and finds them again by start time.</summary>
        private sealed class FileFolder : IRecordingStreamProvider, IRecordingStreamSearcher, IFileSplittingStrategy
        {
            /// <summary>
            /// Entries are kept in creation order. Start stays null until the writer reports the
            /// file's first content time.
            /// </summary>
            private readonly List<(FileWriterId Id, string Name, DateTime? Start)> files = new List<(FileWriterId, string, DateTime?)>();
            private readonly long splitSize;

            public FileFolder(string path, long splitSize)
            {
                Path = path;
                this.splitSize = splitSize;
                Directory.CreateDirectory(path);
            }

            public event EventHandler<EventArgs> RenewalRequested;

            public string Path { get; }

            /// <summary>
            /// A null value means the next Provide call starts a new file entry.
            /// </summary>
            public FileWriterId CurrentFileWriterId { get; private set; }

            /// <summary>
            /// Single throws if the id is unknown or appears twice.
            /// </summary>
            public string NameOf(FileWriterId id) => files.Single(f => f.Id.Equals(id)).Name;

            public void Started(FileWriterId id, DateTime time)
            {
                var index = files.FindIndex(f => f.Id.Equals(id));
                // The tuple is replaced whole, because an element of a list of value tuples cannot
                // be changed in place. An unknown id gives index −1 and the indexer throws.
                files[index] = (id, files[index].Name, time);
            }

            /// <summary>
            /// The media, index and metadata streams of one file all go through FileName, so they
            /// share one base name and differ only by suffix.
            /// </summary>
            public Stream ProvideMediaStream() => File.Create(FileName() + MediaFileFormatConstants.DefaultFileNameSuffix);

            public Stream ProvideIndexStream() => File.Create(FileName() + IndexFileFormatHandler.DefaultFileNameSuffix);

            public Stream ProvideMetadataStream() => File.Create(FileName() + MetadataFileFormatHandler.DefaultFileNameSuffix);

            public void RequestRenewal() => RenewalRequested?.Invoke(this, EventArgs.Empty);

            /// <summary>
            /// After this the next Provide call gets a new id and name, which starts the next split
            /// file.
            /// </summary>
            public void ResetStreams() => CurrentFileWriterId = null;

            /// <summary>
            /// Splits only once the position is strictly past the limit, so a file can end slightly
            /// larger than splitSize.
            /// </summary>
            public bool ShouldSplitFile(IMediaFormatWriter writer) => writer.CurrentPosition > splitSize;

            /// <summary>
            /// Picks the last file that started at or before the timestamp. A null Start compares
            /// as false, so unstarted files are skipped. For files starting at 0 s and 1 s, a
            /// timestamp of 1.12 s picks the second file. If none matches, the default tuple's null
            /// Name makes Open return null.
            /// </summary>
            public RecordingStreamPair TryGetRecordingStreamPair(DateTime timestamp) =>
                Open(files.LastOrDefault(f => f.Start <= timestamp).Name);

            /// <summary>
            /// Finds the first file that starts after the timestamp and no later than stopTime,
            /// which is the next file to carry on into. It returns null when there is none.
            /// </summary>
            public RecordingStreamPair TryGetContinuedRecordingStreamPair(DateTime timestamp, DateTime stopTime) =>
                Open(files.FirstOrDefault(f => f.Start > timestamp && f.Start <= stopTime).Name);

            /// <summary>
            /// Only the media and index files are opened; the metadata file is not part of the
            /// pair.
            /// </summary>
            private RecordingStreamPair Open(string name) => name == null
                ? null
                : new RecordingStreamPair(
                    File.OpenRead(System.IO.Path.Combine(Path, name + MediaFileFormatConstants.DefaultFileNameSuffix)),
                    File.OpenRead(System.IO.Path.Combine(Path, name + IndexFileFormatHandler.DefaultFileNameSuffix)));

            private string FileName()
            {
                if (CurrentFileWriterId == null)
                {
                    CurrentFileWriterId = FileWriterId.NewId();
                    // Names are numbered by list size: recording0, recording1 and so on.
                    files.Add((CurrentFileWriterId, "recording" + files.Count, null));
                }

                return System.IO.Path.Combine(Path, NameOf(CurrentFileWriterId));
            }
        }
    }
}
