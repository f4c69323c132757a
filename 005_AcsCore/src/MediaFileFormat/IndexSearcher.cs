using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CA.Core.Extensions.System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Class that helps searching for sync point frames in .acsm media file index files.
    /// </summary>
    public class IndexSearcher
    {
        private readonly IIndexFormatReader indexFormatReader;

        private readonly ILog log = Log.Create();

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexSearcher"/> class.
        /// </summary>
        /// <param name="indexFormatReader">Index format reader.</param>
        public IndexSearcher(IIndexFormatReader indexFormatReader)
        {
            log.Debug("Constructing");

            this.indexFormatReader = indexFormatReader;
        }

        /// <summary>
        /// Gets the first section header.
        /// Returns null if the index file does not contain any indexes.
        /// </summary>
        /// <returns>Returns the first section header or null if no section header could be found.</returns>
        public IndexSectionHeader GetFirstSectionHeader()
        {
            log.Debug("Get first section header");

            var nextSectionOffset = indexFormatReader.FirstSectionHeaderOffset;
            // An index with no sections stores the sentinel offset as its first section offset, so
            // nothing is read in that case.
            if (nextSectionOffset == IndexFileFormatHandler.NoMoreSectionOffset)
            {
                return null;
            }

            return indexFormatReader.GetSectionHeader(nextSectionOffset);
        }

        /// <summary>
        /// Gets the last section header.
        /// Returns null if the index file does not contain any indexes.
        /// </summary>
        /// <returns>Returns the last section header or null if no section header could be found.</returns>
        public IndexSectionHeader GetLastSectionHeader()
        {
            log.Debug("Get last section header");

            long nextSectionOffset = indexFormatReader.FirstSectionHeaderOffset;

            IndexSectionHeader lastSectionHeader = null;

            // Walks the whole section chain from the start, so the cost grows with the number of
            // sections; the result is null when the chain is empty.
            while (nextSectionOffset != IndexFileFormatHandler.NoMoreSectionOffset)
            {
                lastSectionHeader = indexFormatReader.GetSectionHeader(nextSectionOffset);

                nextSectionOffset = lastSectionHeader.NextSectionOffset;
            }

            return lastSectionHeader;
        }

        /// <summary>
        /// Searches for a section header that can contain the specified time.
        /// When searching for frames in a time interval, was call this function with the 
        /// lastTimeInInterval as input argument to figure out if the time interval
        /// effect an additional index file.
        /// When searching for a frame, just before a record, was call this function with the 
        /// time of the start of the record to find which index file the frame may belong to.
        /// </summary>
        /// <param name="time">The time the section header must contain.</param>
        /// <returns>
        /// Returns null if file does not contain any suitable section.
        /// </returns>
        public IndexSectionHeader GetSectionHeader(DateTime time)
        {
            log.Debug("Get section header for {0}", time.ToDetailedString());

            long nextSectionOffset = indexFormatReader.FirstSectionHeaderOffset;
            while (nextSectionOffset != IndexFileFormatHandler.NoMoreSectionOffset)
            {
                IndexSectionHeader sectionHeader = indexFormatReader.GetSectionHeader(nextSectionOffset);

                // Sections are assumed to be stored in increasing start time order, so the first
                // section that starts after the time ends the search.
                if (sectionHeader.StartTime > time)
                {
                    // No more suitable index sections.
                    return null;
                }
                
                // A dirty section is accepted for any time after its start, because its stop time
                // does not yet mark the real end of its frames.
                if (sectionHeader.StartTime <= time && (sectionHeader.StopTime >= time || sectionHeader.IsDirty))
                {
                    return sectionHeader;
                }

                nextSectionOffset = sectionHeader.NextSectionOffset;
            }

            return null;
        }

        /// <summary>
        /// Searches for a frame header of a syncpoint frame of the correct format type.
        /// </summary>
        /// <param name="sectionHeader">The index section header that defines the section in which to search for the frame header.</param>
        /// <param name="majorFormat">Desired major format</param>
        /// <param name="time">The start time of the frame to search for.</param>
        /// <returns>
        /// Returns the syncpoint frame frame header or null if no correct syncpoint header was found.
        /// </returns>
        /// <exception cref="MediaException"> Thrown if no correct syncpoint frame header could be found.</exception>
        public IndexFrameHeader GetSyncPointFrame(IndexSectionHeader sectionHeader, MajorFormat majorFormat, DateTime time)
        {
            Parameter.RequiresNotNull(sectionHeader, "sectionHeader");

            log.Debug("GetSyncPointFrame");

            // The same bounds rule as the section search applies: a dirty section has no upper
            // bound on the time.
            if (time < sectionHeader.StartTime || (time > sectionHeader.StopTime && !sectionHeader.IsDirty))
            {
                string message = string.Format(
                    CultureInfo.InvariantCulture, "time ({0}) must be within sectionHeader interval ({1} - {2})", time, sectionHeader.StartTime, sectionHeader.StopTime);
                throw new MediaException("time", time, message);
            }

            long currentFrameOffset = sectionHeader.FrameHeadersOffset;
            IndexFrameHeader latestSyncPointFrameHeader = null;
            // Assumes the section holds a matching sync point; a clean section ends the loop at
            // its stop time, but a dirty section relies on reaching a frame later than the time.
            while (true)
            {
                IndexFrameHeader previousFrameHeader = indexFormatReader.GetFrameHeader(currentFrameOffset);

                // A frame later than the time means the last sync point seen is the latest one at
                // or before the time. This check comes before the format test, so a sync point
                // after the time is never returned.
                if ((latestSyncPointFrameHeader != null) && (previousFrameHeader.Time > time))
                {
                    return latestSyncPointFrameHeader;
                }

                if ((previousFrameHeader.MajorFormat == majorFormat) && (previousFrameHeader.IsSyncPoint))
                {
                    latestSyncPointFrameHeader = previousFrameHeader;
                }

                // An exact time match returns at once. Reaching the stop time of a clean section
                // ends the search, and the result is null if no sync point was found.
                if ((latestSyncPointFrameHeader != null && (previousFrameHeader.Time == time))
                    || (!sectionHeader.IsDirty && (previousFrameHeader.Time == sectionHeader.StopTime)))
                {
                    return latestSyncPointFrameHeader;
                }

                currentFrameOffset = previousFrameHeader.NextFrameOffset;
            }
        }

        /// <summary>
        /// Searches for next syncpoint frame header of the correct format type.
        /// </summary>
        /// <param name="sectionHeader">The index section header that defines the section in which to search for the frame header.</param>
        /// <param name="majorFormat">Desired major format</param>
        /// <param name="time">The start time of the frame of which to find the next syncpoint.</param>
        /// <returns>
        /// Returns the syncpoint frame frame header or null if no correct syncpoint header was found.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"> Thrown if could not find a syncpoint frame header that starts
        /// after the time specified.</exception>
        public IndexFrameHeader GetNextSyncPointFrame(IndexSectionHeader sectionHeader, MajorFormat majorFormat, DateTime time)
        {
            Parameter.RequiresNotNull(sectionHeader, "sectionHeader");

            log.Debug("GetNextSyncPointFrame");

            if (time < sectionHeader.StartTime || (time > sectionHeader.StopTime && !sectionHeader.IsDirty))
            {
                string message = string.Format(
                    CultureInfo.InvariantCulture, "time ({0}) must be within sectionHeader interval ({1} - {2})", time, sectionHeader.StartTime, sectionHeader.StopTime);
                throw new ArgumentOutOfRangeException("time", time, message);
            }

            // Lazy enumeration stops at the first match, so frames after it are never read.
            return GetAllFrameHeaders(sectionHeader).FirstOrDefault(frameHeader => frameHeader.Time > time && frameHeader.MajorFormat == majorFormat && frameHeader.IsSyncPoint);
        }

        /// <summary>
        /// Gets the next frame.
        /// </summary>
        /// <param name="sectionHeader">Section header.</param>
        /// <param name="frameHeader">Frame header.</param>
        /// <returns>Next frame. null if the last frame has been reached.</returns>
        public IndexFrameHeader GetNextFrame(IndexSectionHeader sectionHeader, IndexFrameHeader frameHeader)
        {
            Parameter.RequiresNotNull(sectionHeader, "sectionHeader");
            Parameter.RequiresNotNull(frameHeader, "frameHeader");

            // The stop time marks the last frame of the section; the next offset is not followed
            // past it.
            if (frameHeader.Time == sectionHeader.StopTime)
            {
                return null;
            }

            return indexFormatReader.GetFrameHeader(frameHeader.NextFrameOffset);
        }

        /// <summary>
        /// Gets the previous frame.
        /// </summary>
        /// <param name="sectionHeader">Section header.</param>
        /// <param name="frameHeader">Frame header.</param>
        /// <returns>Previous frame. null if the first frame has been reached.</returns>
        public IndexFrameHeader GetPreviousFrame(IndexSectionHeader sectionHeader, IndexFrameHeader frameHeader)
        {
            Parameter.RequiresNotNull(sectionHeader, "sectionHeader");
            Parameter.RequiresNotNull(frameHeader, "frameHeader");

            // The start time marks the first frame, so the search stops here rather than leaving
            // the section.
            if (frameHeader.Time == sectionHeader.StartTime)
            {
                return null;
            }

            return indexFormatReader.GetFrameHeader(frameHeader.PreviousFrameOffset);
        }

        /// <summary>
        /// Searches for the next frame header.
        /// </summary>
        /// <param name="sectionHeader">The index section header containing the frame header.</param>
        /// <param name="frameHeader">The frame header to start the search from.</param>
        /// <param name="majorFormat">Desired major format</param>
        /// <returns>
        /// Returns the first frame header after the input header that is of the correct format type.
        /// Returns null if no correct frame header was found.
        /// </returns>
        public IndexFrameHeader GetNextFrame(
            IndexSectionHeader sectionHeader, IndexFrameHeader frameHeader, MajorFormat majorFormat)
        {
            Parameter.RequiresNotNull(sectionHeader, "sectionHeader");
            Parameter.RequiresNotNull(frameHeader, "frameHeader");

            IndexFrameHeader nextFrameHeader = frameHeader;
            do
            {
                // The stop time is checked before each step, so the search never reads past the
                // last frame, even when frames of other formats come in between.
                if (nextFrameHeader.Time == sectionHeader.StopTime)
                {
                    return null;
                }

                nextFrameHeader = indexFormatReader.GetFrameHeader(nextFrameHeader.NextFrameOffset);
            }
            while (nextFrameHeader.MajorFormat != majorFormat);

            return nextFrameHeader;
        }

        /// <summary>
        /// Gets the last frame header in the index section.
        /// </summary>
        /// <param name="sectionHeader">The section to search for last frame header in.</param>
        /// <returns>Returns the last frame header in the index section.</returns>
        public IndexFrameHeader GetLastFrame(IndexSectionHeader sectionHeader)
        {
            long currentFrameOffset = sectionHeader.FrameHeadersOffset;
            IndexFrameHeader lastFrameHeader;

            // Stops on the first frame whose time reaches the stop time. A dirty section whose
            // stop time has not been reached by any frame would read past its end.
            do
            {
                lastFrameHeader = indexFormatReader.GetFrameHeader(currentFrameOffset);

                currentFrameOffset = lastFrameHeader.NextFrameOffset;
            }
            while (lastFrameHeader.Time < sectionHeader.StopTime);

            return lastFrameHeader;
        }

        private IEnumerable<IndexFrameHeader> GetAllFrameHeaders(IndexSectionHeader sectionHeader)
        {
            IndexFrameHeader frameHeader = indexFormatReader.GetFrameHeader(sectionHeader.FrameHeadersOffset);
            yield return frameHeader;

            // For a dirty section, frames are read for as long as the caller keeps enumerating,
            // because the stop time is no limit there.
            while (frameHeader.Time < sectionHeader.StopTime || sectionHeader.IsDirty)
            {
                frameHeader = indexFormatReader.GetFrameHeader(frameHeader.NextFrameOffset);
                yield return frameHeader;
            }
        }
    }
}
