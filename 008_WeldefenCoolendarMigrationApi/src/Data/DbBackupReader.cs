/*
 * Reads a gzip-compressed XML stream of data-contract objects from a file, one object per call.
 * The constructor layers readers over the file and immediately reads the first object as the
 * backup's metadata. Callers then call ReadObject for each remaining object until it returns null,
 * and Dispose closes the reader chain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Weldefen.CoolendarMigrationApi.DataContracts;
using Weldefen.CoolendarMigrationApi.Properties;

namespace Weldefen.CoolendarMigrationApi.Data
{
  public class DbBackupReader : IDisposable
  {
    private XmlReader xmlReader;
    private DataContractSerializer dataContractSerializer;
    private Stack<IDisposable> itemsToDispose;

    public DbBackupReader(string filePath)
    {
      if (filePath == null)
        throw new ArgumentNullException("filePath");

      itemsToDispose = new Stack<IDisposable>();

      //File stream
      FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
      itemsToDispose.Push(fileStream);

      //GzipStream
      GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress);
      itemsToDispose.Push(gzipStream);

      //StreamReader
      StreamReader streamReader = new StreamReader(gzipStream, Encoding.UTF8, true);
      itemsToDispose.Push(streamReader);

      //XmlReader
      xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings
      {
        ConformanceLevel = ConformanceLevel.Fragment
      });
      itemsToDispose.Push(xmlReader);

      // Fragment conformance lets the XML hold several top-level elements, each deserialized in
      // turn as a DataContractBase.
      dataContractSerializer = new DataContractSerializer(typeof(DataContractBase));

      try
      {
        // A first object of another type fails the cast and is reported like a read error.
        CoolendarDbMetadata = (CoolendarDbMetadata)ReadObject();
      }
      catch (Exception e)
      {
        throw new Exception(Resources.S_FailedToReadMetadataFromDbBackup, e);
      }

      if (CoolendarDbMetadata == null)
        throw new Exception(Resources.S_NoMetadataInDbBackup);
    }

    public CoolendarDbMetadata CoolendarDbMetadata { get; private set; }

    public DataContractBase ReadObject()
    {
      // Null means the reader has passed the last element.
      if (xmlReader.EOF)
        return null;

      return (DataContractBase)dataContractSerializer.ReadObject(xmlReader);
    }

    #region Dispose
    ~DbBackupReader()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing && itemsToDispose != null)
      {
        // Stack enumeration starts at the last item pushed, so the XML reader closes before the
        // streams beneath it.
        foreach (IDisposable item in itemsToDispose)
        {
          item.Dispose();
        }
      }
    }
    #endregion
  }
}
