/*
 * Writes a gzip-compressed, UTF-8 XML file as a series of data-contract objects: the constructor
 * opens a chain of file, gzip, text and XML writers and writes the database metadata first. Each
 * later WriteObject call appends one more element to the same XML writer. Dispose must be called
 * last so that the buffered XML and compressed data reach the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Weldefen.CoolendarMigrationApi.DataContracts;

namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Holds the writer chain in a stack so it can be closed innermost-first.
    /// </summary>
    public class DbBackupWriter : IDisposable
    {
        private readonly XmlWriter xmlWriter;
        private readonly DataContractSerializer dataContractSerializer;
        private readonly Stack<IDisposable> itemsToDispose;

        /// <exception cref="IOException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="UnauthorizedAccessException"></exception>
        /// <exception cref="PathTooLongException"></exception>
        public DbBackupWriter(CoolendarDbMetadata coolendarDbMetadata, string filePath, bool overwrite = false)
        {
            if (coolendarDbMetadata == null)
            {
                throw new ArgumentNullException("coolendarDbMetadata");
            }
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            itemsToDispose = new Stack<IDisposable>();
            // Without overwrite, FileMode.CreateNew throws IOException when the file already
            // exists.
            if (overwrite && File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            var fileStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write);
            itemsToDispose.Push(fileStream);

            var gzipStream = new GZipStream(fileStream, CompressionMode.Compress);
            itemsToDispose.Push(gzipStream);

            var outputStream = new StreamWriter(gzipStream, Encoding.UTF8);
            itemsToDispose.Push(outputStream);

            // Fragment conformance lets the file hold several top-level elements, one for each
            // written object, with no single root element.
            xmlWriter = XmlWriter.Create(outputStream, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment, Indent = true, IndentChars = "  " });
            itemsToDispose.Push(xmlWriter);

            // One serializer, typed to the shared base contract, serves both the metadata and
            // every later object.
            dataContractSerializer = new DataContractSerializer(typeof(DataContractBase));

            WriteObject(coolendarDbMetadata);
            CoolendarDbMetadata = coolendarDbMetadata;
        }

        public CoolendarDbMetadata CoolendarDbMetadata { get; private set; }

        /// <exception cref="InvalidDataContractException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void WriteObject(DataContractBase value)
        {
            dataContractSerializer.WriteObject(xmlWriter, value);
        }

        #region Dispose()

        ~DbBackupWriter()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose call closes the chain. Stack enumeration runs from last pushed
        /// to first, so the XML writer flushes into the StreamWriter, which flushes into the
        /// GZipStream, before the FileStream closes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // itemsToDispose is still null when the constructor threw at an argument check.
            if (disposing && itemsToDispose != null)
            {
                foreach (var item in itemsToDispose)
                {
                    item.Dispose();
                }
            }
        }

        #endregion Dispose()
    }
}
