/*
 * Checks the recording file format end to end: each test builds a Recording, fills it through a
 * writer or its Record method, and reads it back through MultipleFileReader, FileFormatReader,
 * MediaFormatReader or IndexGenerator. Expected values are rebuilt from the same Recording.Frames
 * and Recording.MediaType calls, so written and read frames are compared by value. The counts
 * asserted below show that Frames(n) gives n video and n audio frames, and that a
 * MultipleFileReader stream opens with the media type frame and closes with an end-of-stream
 * frame. Readers and writers are wrapped in Disposing, and each Recording is disposed last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcsCore.MediaFileFormat;
using Axis.MediaStreaming;
using Xunit;

namespace AcsCore.Tests
{
    public class RecordingTests
    {
        [Fact]
        public void Writer_RollsFilesAtVideoSyncPointsAndReportsEachFile()
        {
            // The 5000 split size makes the 60 frame pairs span several files; the assertions
            // below expect three, started at the times of video frames 0, 20 and 40.
            using (var recording = new Recording(splitSize: 5000))
            {
                var started = new List<FileWritingStartedEventArgs>();
                var closed = new List<FileWriterId>();
                var writer = recording.CreateWriter();
            // This using sits inside the recording's, so the writer is disposed before the
            // recording it writes into.
            using (new Disposing(writer.Dispose))
                {
                    writer.FileWritingStarted += (s, e) => started.Add(e);
                    writer.FileClosed += (s, e) => closed.Add(e.FileWriterId);
                    writer.Start();
                    // The media type frame goes first; the rule test below expects
                    // ArgumentException when any other frame comes first.
                    writer.Write(Recording.MediaType());
                    foreach (var frame in Recording.Frames(60))
                    {
                        writer.Write(frame);
                    }

                    writer.Stop();
                }

                Assert.Equal(new[] { 0, 20, 40 }.Select(Recording.VideoTime), recording.Files.Select(f => f.Start.Value));
                // FileClosed is raised once per file, in the same order as recording.Files.
                Assert.Equal(recording.Files.Select(f => f.Id), closed);
                // Only the first FileWritingStarted is not a file break; the two rolls to a new
                // file are.
                Assert.Equal(new[] { false, true, true }, started.Select(e => e.IsFileBreak));
                Assert.All(started, e => Assert.Equal(VideoEncoding.H264, e.VideoEncoding));
                Assert.Equal(640, started[0].Width);
                Assert.Equal(AudioEncoding.Aac, started[0].AudioEncoding);
                // The last file stops 20 ms after the time of the last video frame, 59, not at
                // that frame's own time.
                Assert.Equal(Recording.VideoTime(59).AddMilliseconds(20), recording.Files.Last().Stop);
            }
        }

        /// <summary>
        /// One case per stream rule; only a missing leading media type gives ArgumentException, and
        /// the other breaks give MediaException.
        /// </summary>
        [Theory]
        [InlineData("first frame not a media type")]
        [InlineData("first video frame not a sync point")]
        [InlineData("video time not increasing")]
        [InlineData("audio time not increasing")]
        public void Writer_RejectsFramesBreakingTheStreamRules(string rule)
        {
            using (var recording = new Recording())
            {
                var writer = recording.CreateWriter();
                using (new Disposing(writer.Dispose))
            {
                writer.Start();
                // Frames(2) holds two video and two audio frames, so each filtered array has two
                // entries.
                var video = Recording.Frames(2).Where(f => f.MajorFormat == MajorFormat.Video).ToArray();
                var audio = Recording.Frames(2).Where(f => f.MajorFormat == MajorFormat.Audio).ToArray();
                switch (rule)
                {
                    case "first frame not a media type":
                        Assert.Throws<ArgumentException>(() => writer.Write(video[0]));
                        break;
                    case "first video frame not a sync point":
                        writer.Write(Recording.MediaType());
                        // The second video frame is written as the first video frame; the test
                        // expects it not to be a sync point, so it is rejected.
                        Assert.Throws<MediaException>(() => writer.Write(video[1]));
                        break;
                    case "video time not increasing":
                        writer.Write(Recording.MediaType());
                        writer.Write(video[0]);
                        // Writing the same video frame twice gives an equal time, which counts as
                        // not increasing.
                        Assert.Throws<MediaException>(() => writer.Write(video[0]));
                        break;
                    default:
                        writer.Write(Recording.MediaType());
                        // The second audio frame goes in before the first, so the next audio time
                        // is earlier than the last one written.
                        writer.Write(audio[1]);
                        Assert.Throws<MediaException>(() => writer.Write(audio[0]));
                        break;
                }
            }
            }
        }

        [Fact]
        public void Reader_StartsAtTheSyncPointBeforeTheTimeAndReadsAcrossFiles()
        {
            using (var recording = new Recording(splitSize: 5000))
            {
                recording.Record(Recording.Frames(60));
                var frames = ReadAll(recording, Recording.VideoTime(15), null, audio: true);

                Assert.Equal(Recording.MediaType(), frames[0]);
                // The stream begins at pair 10, the sync point before frame 15, and goes on
                // through pair 59 across file boundaries: 50 pairs, or 100 frames.
                Assert.Equal(Recording.Frames(50, start: 10), frames.Skip(1).Take(100));
                // With no stop time, reading past the last frame ends with RemoteStreamEnded.
                Assert.Equal(EndOfStreamDescription.RemoteStreamEnded, frames.Last().EndOfStreamDescription);
                // 1 media type frame + 100 frames + 1 end-of-stream frame = 102.
                Assert.Equal(102, frames.Count);
            }
        }

        [Fact]
        public void Reader_WithoutAudio_GivesAVideoOnlyMediaTypeAndVideoFrames()
        {
            using (var recording = new Recording(splitSize: 5000))
            {
                recording.Record(Recording.Frames(60));
                var frames = ReadAll(recording, Recording.VideoTime(0), null, audio: false);

                // With audio off, the media type frame itself is the video-only one, not only the
                // frames after it.
                Assert.Equal(Recording.MediaType(withAudio: false), frames[0]);
                Assert.Equal(Recording.Frames(60).Where(f => f.MajorFormat == MajorFormat.Video), frames.Skip(1).Take(60));
                // Index 0 is the media type and 1 to 60 are the video frames, so the end-of-stream
                // frame sits at 61.
                Assert.Equal(MajorFormat.EndOfStream, frames[61].MajorFormat);
            }
        }

        /// <summary>
        /// For frames 5 to 12, 1 + 2 * 13 - 1 = 26 frames come before the end frame, which gives
        /// EndTimeReached; a start 100 frames before the recording gives no frames at all and the
        /// reason Unknown.
        /// </summary>
        [Theory]
        [InlineData(5, 12, 1 + 2 * 13 - 1, EndOfStreamDescription.EndTimeReached)]
        [InlineData(-100, null, 0, EndOfStreamDescription.Unknown)]
        public void Reader_EndsTheStreamWithItsReason(int startFrame, int? stopFrame, int framesBeforeEnd, EndOfStreamDescription reason)
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(30));
                var stop = stopFrame.HasValue ? Recording.VideoTime(stopFrame.Value) : (DateTime?)null;
                var frames = ReadAll(recording, Recording.VideoTime(startFrame), stop, audio: true);

                Assert.Equal(framesBeforeEnd, frames.Count - 1);
                Assert.Equal(reason, frames.Last().EndOfStreamDescription);
                // No frame before the end may start after the stop time; with no stop, the check
                // passes for every frame.
                Assert.All(frames.Take(framesBeforeEnd), f => Assert.True(stop == null || f.StartTime <= stop));
            }
        }

        [Fact]
        public void Reader_ReadsAgainAfterEndStreamingWithNoStopTime()
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(10));
                var reader = new MultipleFileReader(recording, Recording.MediaTypes, Recording.Handler, null, null);
                using (new Disposing(reader.Dispose))
                {
                    // The second run checks that EndStreaming leaves the reader able to take a new
                    // interval and start again from the recording's first frames.
                    for (var run = 0; run < 2; run++)
                    {
                        reader.SetTimeInterval(Recording.T0, null);
                        reader.Start();
                        Assert.Equal(Recording.MediaType(), reader.Read());
                        Assert.Equal(Recording.Frames(1).First(), reader.Read());
                        reader.EndStreaming();
                    }
                }
            }
        }

        [Fact]
        public void FileReader_ReadsForwardThenBackFromTheSamePlace()
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(20));
                var reader = OpenFile(recording.Files[0]);
                reader.Start();
                // Four forward reads: the media type frame, then the first three frames of the
                // recording.
                var forward = new[] { reader.Read(), reader.Read(), reader.Read(), reader.Read() };
                // One step back after these gives the frame before the last one read, expected[1],
                // not expected[2].
                var back = reader.ReadPreviousFrame();

                var expected = Recording.Frames(2).ToArray();
                Assert.Equal(new[] { Recording.MediaType(), expected[0], expected[1], expected[2] }, forward);
                Assert.Equal(expected[1], back);
            }
        }

        [Fact]
        public void FileReader_ReadsBackwardFromTheEndToTheSectionStart()
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(20));
                var reader = OpenFile(recording.Files[0]);
                reader.Start();
                var back = new List<MediaFrame>();
                // Reading backward straight after Start begins at the file's last frame; the loop
                // stops at the end-of-stream frame, which is not added.
                for (var frame = reader.ReadPreviousFrame(); frame.MajorFormat != MajorFormat.EndOfStream; frame = reader.ReadPreviousFrame())
                {
                    back.Add(frame);
                }

                // All 20 pairs, 40 frames, come back in reverse order, with no media type frame
                // among them.
                Assert.Equal(Recording.Frames(20).Reverse(), back);
                // After reading back to the start, a forward Read gives null rather than a frame.
                Assert.Null(reader.Read());
            }
        }

        [Fact]
        public void FileReader_RejectsAFrameWhoseChecksumDoesNotMatch()
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(10));
                // One bit of the media file is flipped and written back while the index file is
                // left as it was; the first Read must then fail with MediaException instead of
                // returning a frame.
                var media = File.ReadAllBytes(recording.Files[0].MediaPath);
                media[4 + 4 + 1] ^= 0x01; // low byte of the first frame's time
                File.WriteAllBytes(recording.Files[0].MediaPath, media);

                var reader = OpenFile(recording.Files[0]);
                reader.Start();
                Assert.Throws<MediaException>(() => reader.Read());
            }
        }

        [Fact]
        public void MediaReader_ReadsAVersion0FrameAfterItsVersionField()
        {
            // Hand-built version 0 file in BinaryWriter's little-endian layout: two 4-byte version
            // fields, a 4-byte major format, a 1-byte sync flag, the time as an 8-byte ToBinary
            // value, a 4-byte length and the data bytes.
            var file = new MemoryStream();
            var writer = new BinaryWriter(file);
            var time = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            writer.Write(0u); // file version
            writer.Write(0u); // frame version
            writer.Write((uint)MajorFormat.Video);
            writer.Write(true);
            writer.Write(time.ToBinary());
            writer.Write(3);
            writer.Write(new byte[] { 7, 8, 9 });
            // Rewinds the stream so GetFrame starts at the file version field; left at the end,
            // there would be nothing to read.
            file.Position = 0;

            var frame = new MediaFormatReader(Recording.Handler, new BinaryReader(file)).GetFrame();

            // The tuple compares format, sync flag and time in one assertion.
            Assert.Equal((MajorFormat.Video, true, time), (frame.MajorFormat, frame.IsSyncPoint, frame.Time));
            Assert.Equal(new byte[] { 7, 8, 9 }, frame.Data);
        }

        [Fact]
        public void IndexGenerator_RebuildsTheIndexTheWriterWrote()
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(30));
                var file = recording.Files[0];
                var rebuilt = new MemoryStream();
                using (var media = new BinaryReader(File.OpenRead(file.MediaPath)))
                {
                    new IndexGenerator(Recording.Handler).CreateIndex(new BinaryWriter(rebuilt), media);
                }

                // The rebuilt index must match the writer's index file byte for byte, not only in
                // content.
                Assert.Equal(File.ReadAllBytes(file.IndexPath), rebuilt.ToArray());
            }
        }

        [Theory]
        [InlineData(100.0, 40)]
        [InlineData(5.0, 4)]
        public void Reader_LimitsTheVideoFrameRate(double limit, int expectedVideoFrames)
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(40));
                var limiter = new MediaFrameRateLimiter(1.0, 1.0) { Limit = limit };
                var video = ReadAll(recording, Recording.T0, null, audio: false, frameRateLimiter: limiter)
                    .Where(f => f.MajorFormat == MajorFormat.Video).ToList();

                Assert.Equal(expectedVideoFrames, video.Count);
                // Of the two cases, only the limit of 5 is under 25, so only it must mark the
                // limiter as limited; 100 keeps all 40 video frames, and 5 keeps 4.
                Assert.Equal(limit < 25, limiter.IsFrameRateLimited);
            }
        }

        [Theory]
        [InlineData(1000000u, 40)]
        [InlineData(2000u, 3)]
        public void Reader_LimitsTheVideoDataRate(uint limit, int expectedVideoFrames)
        {
            using (var recording = new Recording())
            {
                recording.Record(Recording.Frames(40));
                var limiter = new MediaFrameDataRateLimiter(0, 1.0, 1.0) { Limit = limit };
                var video = ReadAll(recording, Recording.T0, null, audio: false, dataRateLimiter: limiter)
                    .Where(f => f.MajorFormat == MajorFormat.Video).ToList();

                Assert.Equal(expectedVideoFrames, video.Count);
                // Under the 2000 limit, only 3 video frames are kept, and every one after the
                // first must be a sync point; 1000000 is over 100000, so it keeps all 40 and the
                // check is skipped.
                Assert.All(video.Skip(1), f => Assert.True(limit > 100000 || f.IsSyncPoint));
            }
        }

        /// <summary>
        /// Reads from start to stop through a fresh MultipleFileReader and returns every frame,
        /// including the final end-of-stream frame.
        /// </summary>
        private static List<MediaFrame> ReadAll(Recording recording, DateTime start, DateTime? stop, bool audio,
            MediaFrameDataRateLimiter dataRateLimiter = null, MediaFrameRateLimiter frameRateLimiter = null)
        {
            var frames = new List<MediaFrame>();
            var reader = new MultipleFileReader(recording, Recording.MediaTypes, Recording.Handler, dataRateLimiter, frameRateLimiter);
            using (new Disposing(reader.Dispose))
            {
                reader.IsAudioRequested = audio;
                reader.SetTimeInterval(start, stop);
                reader.Start();
                // The 1000 cap ends the loop even if no end-of-stream frame ever comes, so a
                // reader that never ends fails an assertion instead of hanging the test.
                for (var i = 0; i < 1000; i++)
                {
                    var frame = reader.Read();
                    frames.Add(frame);
                    if (frame.MajorFormat == MajorFormat.EndOfStream)
                    {
                        break;
                    }
                }

                reader.EndStreaming();
            }

            return frames;
        }

        /// <summary>
        /// Both files are copied into memory streams, so the returned reader holds no open file
        /// handle and the tests need not dispose it.
        /// </summary>
        private static FileFormatReader OpenFile(Recording.FileEntry file)
        {
            var media = new BinaryReader(new MemoryStream(File.ReadAllBytes(file.MediaPath)));
            var index = new BinaryReader(new MemoryStream(File.ReadAllBytes(file.IndexPath)));
            return new FileFormatReader(new MediaFormatReader(Recording.Handler, media), new IndexFormatReader(index), Recording.MediaTypes, Recording.Handler);
        }
    }
}
