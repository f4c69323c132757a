/*
 * Tests AcsCore's media pipeline pieces with the synthetic frames and temporary files from
 * Recording, collecting output in FrameList. Covered are metadata splitting and metadata files,
 * the frame splitter's fan-out and failure cases, the frame and byte encryption filters,
 * PushStreamContent, the VAPIX URL builders and filter-thread creator, and an MJPEG stream served
 * from a local TCP listener. The ASF playlist and frame-rate helpers are tested last. Each test
 * builds its own objects, writes frames, and checks what comes out after stopping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AcsCore.AsfExport;
using AcsCore.MediaFileFormat;
using AcsCore.MediaFileFormat.Metadata;
using AcsCore.MediaStreaming;
using AcsCore.VapixMediaStreaming;
using Axis.MediaStreaming;
using Axis.MediaStreaming.HttpMjpegClient;
using Axis.MediaStreaming.RtspClient;
using CA.Core.Security.Cryptography;
using Xunit;

namespace AcsCore.Tests
{
    public class StreamingTests
    {
        /// <summary>
        /// Metadata frame for video frame i, stamped 5 ms after it with a 16-byte payload seeded by
        /// i, so its times rise with i.
        /// </summary>
        private static MediaFrame Metadata(int i) =>
            new MediaFrame(MajorFormat.Metadata, true, false, Recording.VideoTime(i).AddMilliseconds(5), Recording.Payload(16, i));

        [Fact]
        public void Metadata_SplitterSendsMetadataToItsFileAndMediaToTheOther()
        {
            using (var recording = new Recording())
            {
                var media = new FrameList();
                var metadataWriter = new MetadataFileWriter(recording);
                var started = new List<FileWriterId>();
                metadataWriter.FileWritingStarted += (s, e) => started.Add(e.FileWriterId);
                var splitter = new MetadataSplitter(media, metadataWriter);
                var metadata = Enumerable.Range(0, 5).Select(Metadata).ToList();

                splitter.Start();
                splitter.Write(Recording.MediaType());
                foreach (var frame in Recording.Frames(5))
                {
                    splitter.Write(frame);
                    if (frame.MajorFormat == MajorFormat.Video)
                    {
                        // Video frame i lies at 40·i ms, so Milliseconds / 40 gives i back while
                        // the offset stays under one second. For example, frame 3 at 120 ms picks
                        // metadata[3].
                        splitter.Write(metadata[(frame.StartTime - Recording.T0).Milliseconds / 40]);
                    }
                }

                splitter.Stop();
                metadataWriter.Dispose();

                // 11 is the media type plus 5 video and 5 audio frames; none of the metadata
                // frames reach the media side.
                Assert.Equal(11, media.Items.Count);
                // Only one metadata file was started, and it is the file Recording created for the
                // metadata writer.
                Assert.Equal(new[] { recording.Files[0].Id }, started);
                using (var file = new BinaryReader(File.OpenRead(recording.Files[0].MetadataPath)))
                {
                    var reader = new MetadataFormatReader(file);
                    // Starting at metadata[2]'s time, the first three reads give frames 2, 3 and
                    // 4. The fourth is an end frame marked NotCompletedStream.
                    reader.SetStartTime(metadata[2].StartTime);
                    var read = new[] { reader.GetFrame(), reader.GetFrame(), reader.GetFrame(), reader.GetFrame() };
                    Assert.Equal(metadata.Skip(2), read.Take(3));
                    Assert.Equal(EndOfStreamDescription.NotCompletedStream, read[3].EndOfStreamDescription);
                }
            }
        }

        [Fact]
        public void Metadata_WriterRejectsATimeNotAfterTheLastOne()
        {
            using (var recording = new Recording())
            {
                var writer = new MetadataFileWriter(recording);
                writer.Start();
                writer.Write(Metadata(3));
                // Times must rise strictly, so frame 2 written after frame 3 is rejected.
                Assert.Throws<MediaException>(() => writer.Write(Metadata(2)));
                writer.Stop();
                writer.Dispose();
            }
        }

        [Fact]
        public void Metadata_FileReaderWithNoFileEndsWithNoData()
        {
            var reader = new MetadataFileReader();
            // Before SetTimeInterval and Start, Read gives an end frame marked Unknown. Once
            // started with no file, it gives one NoData end frame and then null.
            Assert.Equal(EndOfStreamDescription.Unknown, reader.Read().EndOfStreamDescription);
            reader.SetTimeInterval(Recording.T0, Recording.VideoTime(10));
            reader.Start();
            Assert.Equal(EndOfStreamDescription.NoData, reader.Read().EndOfStreamDescription);
            Assert.Null(reader.Read());
            reader.Dispose();
        }

        [Fact]
        public void Splitter_FansOutToReadersWithPreRollFromTheLastSyncPoint()
        {
            using (var splitter = new MediaFrameSplitter(new FrameBuffer(), Recording.MediaTypes))
            {
                var frames = Recording.Frames(20).ToList();
                splitter.Start();
                // This output is taken before anything is written, so it must receive the whole
                // stream.
                var early = splitter.GetSplitterOutput(true, TimeSpan.FromSeconds(5));
                splitter.Write(Recording.MediaType());
                // The list alternates video and audio, so the first 30 entries are video frames
                // 0–14 with their audio.
                frames.Take(30).ToList().ForEach(splitter.Write);
                var late = splitter.GetSplitterOutput(true, TimeSpan.FromSeconds(5));
                frames.Skip(30).ToList().ForEach(splitter.Write);
                splitter.Stop();

                var fromEarly = ReadToEnd(early);
                var fromLate = ReadToEnd(late);

                // 41 is the media type plus all 40 frames; the next frame ends the stream with
                // Finished.
                Assert.Equal(new[] { Recording.MediaType() }.Concat(frames), fromEarly.Take(41));
                Assert.Equal(EndOfStreamDescription.Finished, fromEarly[41].EndOfStreamDescription);

                // The late reader starts at the sync point of frame 10; video before the last
                // video frame written (14) is pre-roll, pre-roll audio is dropped.
                var expectedLate = new[] { Recording.MediaType() }
                    .Concat(frames.Skip(20).Take(8).Where(f => f.MajorFormat == MajorFormat.Video)
                        .Select(f => new MediaFrame(f.MajorFormat, f.IsSyncPoint, true, f.StartTime, f.Data)))
                    .Concat(frames.Skip(28));
                // In list terms, index 20 is video frame 10 and index 28 is video frame 14. Videos
                // 10–13 come back rebuilt with their third flag set, and everything from index 28
                // on is unchanged. The final end frame is left out of the comparison.
                Assert.Equal(expectedLate, fromLate.Take(fromLate.Count - 1));
                early.Dispose();
                late.Dispose();
            }
        }

        [Theory]
        [InlineData("overflow")]
        [InlineData("time-out")]
        [InlineData("end streaming")]
        public void Splitter_OutputFailsOrEndsWhenItCannotGoOn(string situation)
        {
            // Each output holds at most 10 frames. In the overflow case, 10 video frames give 20
            // frames behind the media type, which is more than that before anything is read.
            using (var splitter = new MediaFrameSplitter(new FrameBuffer(), Recording.MediaTypes, numberOfFramesLimit: 10))
            {
                splitter.Start();
                var output = splitter.GetSplitterOutput(false, TimeSpan.FromMilliseconds(100));
                splitter.Write(Recording.MediaType());
                var frames = Recording.Frames(situation == "overflow" ? 10 : 1).ToList();
                frames.ForEach(splitter.Write);
                output.Start();
                Assert.Equal(Recording.MediaType(), output.Read());
                switch (situation)
                {
                    case "overflow":
                        Assert.Throws<MediaException>(() => output.Read());
                        break;
                    case "time-out":
                        // One video frame and its audio are read; no more arrive within the 100 ms
                        // time-out, so the third read throws.
                        Assert.Equal(frames, new[] { output.Read(), output.Read() });
                        Assert.Throws<MediaException>(() => output.Read());
                        break;
                    default:
                        // After EndStreaming, Read returns null instead of waiting for frames.
                        output.EndStreaming();
                        Assert.Null(output.Read());
                        break;
                }

                output.Dispose();
            }
        }

        [Fact]
        public void Splitter_RefusesWritesWhenNotStarted()
        {
            using (var splitter = new MediaFrameSplitter(new FrameBuffer(), Recording.MediaTypes))
            {
                // Any exception type passes; only the refusal itself is checked.
                Assert.ThrowsAny<Exception>(() => splitter.Write(Recording.MediaType()));
            }
        }

        [Fact]
        public void Encryption_EncryptsFrameDataButLeavesTheMediaTypeClear()
        {
            var service = new AesEncryptionService();
            var key = EncryptionKey.Create();
            var encrypted = new FrameList();
            var decrypted = new FrameList();
            var encryption = new MediaFrameEncryptionFilter(service, key) { Output = encrypted };
            var decryption = new MediaFrameDecryptionFilter(service, key) { Output = decrypted };
            var frames = new[] { Recording.MediaType() }.Concat(Recording.Frames(3)).ToList();

            encryption.Start();
            frames.ForEach(encryption.Write);
            encryption.Stop();
            decryption.Start();
            encrypted.Items.ForEach(decryption.Write);

            // The media-type frame passes through unchanged, every later frame's data differs once
            // encrypted, and decrypting restores the original list.
            Assert.Equal(frames[0], encrypted.Items[0]);
            Assert.All(encrypted.Items.Skip(1).Zip(frames.Skip(1), (e, f) => e.GetData().SequenceEqual(f.GetData())), Assert.False);
            Assert.Equal(frames, decrypted.Items);
            // Start and Stop reach the output; Flush is never called.
            Assert.Equal(new[] { "Start", "Stop" }, encrypted.Calls);
        }

        [Fact]
        public void Encryption_DecryptingDamagedDataIsAMediaException()
        {
            var service = new AesEncryptionService();
            var decryption = new MediaFrameDecryptionFilter(service, EncryptionKey.Create()) { Output = new FrameList() };
            // Twenty plain bytes that were never encrypted must fail with a MediaException rather
            // than another exception type.
            var damaged = new MediaFrame(MajorFormat.Video, true, false, Recording.T0, Recording.Payload(20, 0));
            Assert.Throws<MediaException>(() => decryption.Write(damaged));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(5000)]
        public void Encryption_ByteStreamRoundTripsThroughTargetAndSourceFilters(int readSize)
        {
            var service = new AesEncryptionService();
            var key = EncryptionKey.Create();
            var wire = new MemoryStream();
            var encryption = new ByteArrayEncryptionFilter(service, key) { Output = new TargetWriteFilter(wire.Write) };
            var blocks = new[] { Recording.Payload(100, 1), Recording.Payload(3000, 2), Recording.Payload(1, 3) };
            encryption.Start();
            encryption.Write(new ByteArraySpan(blocks[0]));
            // The second block goes in as one DataSpan of two spans, bytes 0–999 and 1000–2999.
            // Its decrypted bytes must still come out in order.
            encryption.Write(new DataSpan(new[] { new ByteArraySpan(blocks[1], 0, 1000), new ByteArraySpan(blocks[1], 1000, 2000) }));
            encryption.Write(new ByteArraySpan(blocks[2]));
            encryption.Stop();

            wire.Position = 0;
            // A 64-byte BufferingDataSpanReader sits between the wire stream and the decryptor.
            var decryption = new ByteArrayDecryptionFilter(service, key)
            {
                Input = new BufferingDataSpanReader(64) { Input = new SourceReadFilter(wire.Read) }
            };
            decryption.Start();
            var plain = new MemoryStream();
            var buffer = new byte[readSize];
            // 3101 is 100 + 3000 + 1 plain bytes, so the loop reads until every block has arrived.
            while (plain.Length < 3101)
            {
                plain.Write(buffer, 0, decryption.Read(buffer, 0, readSize));
            }

            Assert.Equal(blocks.SelectMany(b => b), plain.ToArray());
            // Once all data is read, a further read throws EndOfMediaException.
            Assert.Throws<EndOfMediaException>(() => decryption.Read(buffer, 0, readSize));
        }

        [Fact]
        public void PushStreamContent_SendsWhatTheDelegateWritesAndSwallowsCancellation()
        {
            var body = Recording.Payload(300, 4);
            var content = new PushStreamContent(stream => stream.WriteAsync(body, 0, body.Length));
            var canceled = new PushStreamContent(stream => Task.FromCanceled(new CancellationToken(true)));
            var failing = new PushStreamContent(stream => throw new IOException("gone"));

            // A canceled task gives an empty body, and a throwing delegate surfaces from Result as
            // an AggregateException.
            Assert.Equal(body, content.ReadAsByteArrayAsync().Result);
            Assert.Empty(canceled.ReadAsByteArrayAsync().Result);
            Assert.Throws<AggregateException>(() => failing.ReadAsByteArrayAsync().Result);
        }

        private static AxisCamera Camera(int? generation = 5) =>
            new AxisCamera("127.0.0.1", 1, 8080, 8443, generation, "root", "pass", null, SchemaMode.Http);

        private static VideoConfiguration Video(VideoEncoding encoding, double? fps = 15, int? keyFrames = null) =>
            new VideoConfiguration(new VideoView(0), new VideoEncodingConfiguration(encoding, "640x480", 30, keyFrames), fps);

        /// <summary>
        /// The H.264 and H.265 rows carry fps, key-frame interval, resolution and compression.
        /// NoAudio adds audio=0, Unessential adds nothing, and the MPEG-4 row with AudioRequired
        /// gives only the codec and audio=1.
        /// </summary>
        [Theory]
        [InlineData(VideoEncoding.H264, AudioRequest.NoAudio, "rtsp://127.0.0.1/axis-media/media.amp?camera=1&videocodec=h264&fps=15&videokeyframeinterval=32&resolution=640x480&compression=30&audio=0")]
        [InlineData(VideoEncoding.H265, AudioRequest.Unessential, "rtsp://127.0.0.1/axis-media/media.amp?camera=1&videocodec=h265&fps=15&videokeyframeinterval=32&resolution=640x480&compression=30")]
        [InlineData(VideoEncoding.Mpeg4, AudioRequest.AudioRequired, "rtsp://127.0.0.1/axis-media/media.amp?camera=1&videocodec=mpeg4&audio=1")]
        public void Vapix_RtspLiveUrlFollowsTheConfiguration(VideoEncoding encoding, AudioRequest audio, string expected)
        {
            var keyFrames = encoding == VideoEncoding.Mpeg4 ? (int?)null : 32;
            var configuration = new VapixMediaStreamConfiguration(Video(encoding, 15, keyFrames), audio);
            Assert.Equal(expected, VapixRtspUrlBuilder.GetLiveUrl(configuration, Camera()).OriginalString);
        }

        [Fact]
        public void Vapix_MjpegAndPlaybackUrlsAndTheVapixTwoMpeg4Url()
        {
            Assert.Equal("http://127.0.0.1:8080/axis-cgi/mjpg/video.cgi?camera=1&fps=15&resolution=640x480&compression=30",
                VapixMjpegUrlBuilder.GetUrl(Camera(), Video(VideoEncoding.Mjpeg)).OriginalString);
            Assert.Equal("rtsp://127.0.0.1/axis-media/media.amp?recordingid=rec-1&pull=1",
                VapixRtspUrlBuilder.GetPlaybackUrl("rec-1", Camera()).OriginalString);
            // The generation 4 camera with MPEG-4 gets the /mpeg4/1/ path instead of the
            // axis-media query.
            Assert.Equal("rtsp://127.0.0.1/mpeg4/1/media.amp",
                VapixRtspUrlBuilder.GetLiveUrl(new VapixMediaStreamConfiguration(Video(VideoEncoding.Mpeg4)), Camera(4)).OriginalString);
            // An MJPEG URL for an H.264 configuration throws, and so does the "bad profile"
            // string.
            Assert.Throws<MediaException>(() => VapixMjpegUrlBuilder.GetUrl(Camera(), Video(VideoEncoding.H264)));
            Assert.Throws<MediaException>(() => new VapixMediaStreamConfiguration("bad profile"));
        }

        [Fact]
        public void Vapix_FilterThreadCreatorJoinsTheClientsForTheEncoding()
        {
            var creator = new VapixFilterThreadCreator("test", TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(20), new ClockDriftSettings(TimeSpan.FromSeconds(2)), 100, 10);
            var output = new FrameList();

            var rtsp = (ByteFilterThread)creator.Create(output, Camera(), new VapixMediaStreamConfiguration(Video(VideoEncoding.H264)));
            var mjpeg = (ByteFilterThread)creator.Create(output, Camera(), new VapixMediaStreamConfiguration(Video(VideoEncoding.Mjpeg)));
            var playback = (ByteFilterThread)creator.Create(output, Camera(), "rec-1", Recording.T0);

            var client = Assert.IsType<HttpRtspClient>(rtsp.Source);
            Assert.Equal("127.0.0.1/0", rtsp.ThreadName);
            Assert.Equal(VapixRtspUrlBuilder.GetLiveUrl(new VapixMediaStreamConfiguration(Video(VideoEncoding.H264)), Camera()), client.Configuration.SessionParameters.RtspUrl);
            // RTSP is tunnelled over HTTP to the camera's HTTP port 8080 at axis-media/media.amp.
            Assert.Equal("http://127.0.0.1:8080/axis-media/media.amp", client.Configuration.ConnectionConfiguration.Uri.ToString());
            Assert.IsType<NonSyncPointLimiter>(client.Output);
            Assert.Equal(VapixMjpegUrlBuilder.GetUrl(Camera(), Video(VideoEncoding.Mjpeg)), Assert.IsType<MjpegCameraConnector>(mjpeg.Source).Parameters.VideoUri);
            Assert.IsType<MjpegMultipartParser>(mjpeg.Output);
            Assert.Equal("127.0.0.1/1", playback.ThreadName);
            Assert.Equal(Recording.T0, ((HttpRtspClient)playback.Source).Configuration.SessionParameters.MediaStartTime);
            // A configuration given as "profile", and one with a null video configuration, are
            // both rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => creator.Create(output, Camera(), new VapixMediaStreamConfiguration("profile")));
            Assert.Throws<ArgumentException>(() => creator.Create(output, Camera(), new VapixMediaStreamConfiguration(null, AudioRequest.NoAudio)));
        }

        [Fact]
        public void Vapix_MjpegStreamYieldsOneFramePerImage()
        {
            // Four fake JPEG images, each wrapped in the standard FF D8 start and FF D9 end
            // markers around payloads of 300, 20000, 45000 and 7000 bytes.
            var images = new[] { 300, 20000, 45000, 7000 }.Select((n, i) => new byte[] { 0xFF, 0xD8 }.Concat(Recording.Payload(n, i)).Concat(new byte[] { 0xFF, 0xD9 }).ToArray()).ToList();
            var body = new MemoryStream();
            foreach (var image in images)
            {
                // Each part gets a boundary line, a content type and a Content-Length header, then
                // the image, then CRLF.
                var header = Encoding.ASCII.GetBytes("--myboundary\r\nContent-Type: image/jpeg\r\nContent-Length: " + image.Length + "\r\n\r\n");
                body.Write(header, 0, header.Length);
                body.Write(image, 0, image.Length);
                body.Write(new byte[] { 13, 10 }, 0, 2);
            }

            // The closing boundary is 16 bytes: two dashes, the 10-character boundary, two dashes
            // and CRLF.
            body.Write(Encoding.ASCII.GetBytes("--myboundary--\r\n"), 0, 16);
            // Port 0 lets the OS choose a free port, which the camera reads back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var request = new StreamReader(stream);
                    // Reads and ignores the request's header lines up to the empty line.
                    while (!string.IsNullOrEmpty(request.ReadLine()))
                    {
                    }

                    var head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=myboundary\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    var bytes = body.ToArray();
                    // The body goes out in 777-byte chunks, each flushed, with a 1 ms pause
                    // between them, so images are split across reads and the parser has to
                    // reassemble them.
                    for (var offset = 0; offset < bytes.Length; offset += 777)
                    {
                        stream.Write(bytes, offset, Math.Min(777, bytes.Length - offset));
                        stream.Flush();
                        Thread.Sleep(1);
                    }
                }
            });
            var camera = new AxisCamera("127.0.0.1", 1, ((IPEndPoint)listener.LocalEndpoint).Port, 8443, 5, "root", "pass", null, SchemaMode.Http);
            var output = new FrameList();
            var thread = new VapixFilterThreadCreator("test", TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(20), new ClockDriftSettings(TimeSpan.FromSeconds(2)), 100, 10)
                .Create(output, camera, new VapixMediaStreamConfiguration(Video(VideoEncoding.Mjpeg)));

            thread.Start();
            server.Wait(TimeSpan.FromSeconds(10));
            // Waits up to 10 seconds until the output has received Stop before stopping the
            // thread.
            SpinWait.SpinUntil(() => output.Calls.Contains("Stop"), TimeSpan.FromSeconds(10));
            thread.Stop();
            listener.Stop();

            // Each image must arrive as exactly one frame with identical bytes, markers included.
            Assert.Equal(images, output.Items.Select(f => f.GetData()));
        }

        [Fact]
        public void AsfExport_PlaylistListsTheFiles()
        {
            var stream = new MemoryStream();
            // With stripFilePath set, entries keep only file names; the title is the playlist's
            // file name without its extension.
            AsfPlaylist.CreatePlaylist(stream, "/exports/Entrance.asx", new[] { "/exports/a.asf", "/exports/b.asf" }, stripFilePath: true);
            // The UTF-8 byte-order mark is trimmed before parsing.
            var xml = System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));

            Assert.Equal("Entrance", xml.Root.Element("TITLE").Value);
            Assert.Equal(new[] { "a.asf", "b.asf" }, xml.Root.Elements("ENTRY").Select(e => e.Element("REF").Attribute("HREF").Value));
        }

        [Theory]
        [InlineData(25.0, "25:1")]
        [InlineData(12.4, "25:2")]
        [InlineData(null, null)]
        public void AsfExport_FrameRateText(double? fps, string expected)
        {
            // 25 fps gives "25:1", 12.4 gives "25:2" (a ratio of 12.5), and null gives null.
            Assert.Equal(expected, AsfFrameRateUtility.GetFrameRateAttribute(fps));
        }

        /// <summary>
        /// Starts the output and reads until an EndOfStream frame; the returned list ends with that
        /// frame.
        /// </summary>
        private static List<MediaFrame> ReadToEnd(IMediaFrameSplitterOutput output)
        {
            output.Start();
            var frames = new List<MediaFrame>();
            MediaFrame frame;
            do
            {
                frame = output.Read();
                frames.Add(frame);
            }
            while (frame.MajorFormat != MajorFormat.EndOfStream);

            return frames;
        }
    }
}
