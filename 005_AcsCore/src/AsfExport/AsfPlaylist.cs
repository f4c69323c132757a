using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace AcsCore.AsfExport
{
    /// <summary>
    /// Provides methods for creating ASF Metafile playlists.
    /// </summary>
    public static class AsfPlaylist
    {
        /// <summary>
        /// Creates an ASF Metafile playlist.
        /// </summary>
        /// <param name="outputStream">
        /// The output stream to write the playlist to.
        /// </param>
        /// <param name="title">
        /// The title of the playlist.
        /// </param>
        /// <param name="asfFiles">
        /// A list of ASF files that should be included as a reference in  
        /// the playlist.
        /// </param>
        /// <param name="stripFilePath">
        /// Set to <c>true</c> to strip the file path of the items in
        /// <paramref name="asfFiles"/>.
        /// </param>
        public static void CreatePlaylist(Stream outputStream, string title, IList<string> asfFiles, bool stripFilePath)
        {
            // Each argument is checked before the XmlWriter is created, so a bad call writes
            // nothing to the stream.
            if (outputStream == null)
            {
                throw new ArgumentNullException("outputStream");
            }

            if (!outputStream.CanWrite)
            {
                throw new ArgumentException("The output stream cannot be written to.", "outputStream");
            }

            if (title == null)
            {
                throw new ArgumentNullException("title");
            }

            if (asfFiles == null)
            {
                throw new ArgumentNullException("asfFiles");
            }

            // No XML declaration is written. The encoding is instead declared through the
            // "encoding" Param element below.
            var settings = new XmlWriterSettings
                               {
                                   OmitXmlDeclaration = true,
                                   Indent = true,
                                   Encoding = Encoding.UTF8
                               };

            // Disposing the writer flushes the closing ASX tag to the stream. The stream is not
            // closed here, so the caller still owns it.
            using (XmlWriter xmlWriter = XmlWriter.Create(outputStream, settings))
            {
                xmlWriter.WriteStartElement("ASX");
                xmlWriter.WriteAttributeString("VERSION", "3.0");

                xmlWriter.WriteStartElement("TITLE");
                // Only the file name without its extension is used as the title, so a full path
                // can be passed.
                xmlWriter.WriteString(Path.GetFileNameWithoutExtension(title));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Param");
                xmlWriter.WriteAttributeString("Name", "encoding");
                xmlWriter.WriteAttributeString("Value", "UTF-8");
                xmlWriter.WriteEndElement();

                // An empty list still gives a valid playlist with a title and no entries.
                foreach (string asfFile in asfFiles)
                {
                    xmlWriter.WriteStartElement("ENTRY");
                    xmlWriter.WriteStartElement("TITLE");
                    xmlWriter.WriteString(Path.GetFileName(asfFile));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("REF");

                    // Stripped references resolve only when the playlist sits in the same folder
                    // as the exported files.
                    if (stripFilePath)
                    {
                        xmlWriter.WriteAttributeString("HREF", Path.GetFileName(asfFile));
                    }
                    else
                    {
                        xmlWriter.WriteAttributeString("HREF", asfFile);
                    }

                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
            }
        }
    }
}
