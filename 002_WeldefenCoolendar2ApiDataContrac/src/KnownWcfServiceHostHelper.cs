/*
 * Translates KnownWcfServiceHost values to service file names such as "Core.svc" and to relative
 * paths, where the secure variant appends "/s". Parsing from a file name ignores case, while
 * output always uses the fixed casing shown. The nullable overloads return null for null and
 * otherwise delegate. Unknown names or enum values throw ArgumentException.
 */
using System;

namespace Weldefen.Coolendar2Api.DataContracts
{
  public static class KnownWcfServiceHostHelper
  {
    private const string SecureServiceSuffix = "/s";

    /// <summary>
    /// Holds a plain and a secure path for each host. It is written out separately from
    /// ConvertToFileName, so adding a host means updating both.
    /// </summary>
    public static readonly string[] RelativePaths = new[]
    {
      "Core.svc", "Core.svc" + SecureServiceSuffix,
      "FileStorage.svc", "FileStorage.svc" + SecureServiceSuffix,
    };

    public static KnownWcfServiceHost? ConvertFromFileName(string value)
    {
      if (value == null) return null;
      // Lower-casing first makes "CORE.SVC" and "core.svc" both map to Core.
      switch (value.ToLower())
      {
        case "core.svc": return KnownWcfServiceHost.Core;
        case "filestorage.svc": return KnownWcfServiceHost.FileStorage;
      }
      // A secure path such as "Core.svc/s" does not match here; only bare file names are accepted.
      throw new ArgumentException("Unknown WcfService FileName: " + value);
    }

    public static string ConvertToFileName(this KnownWcfServiceHost value)
    {
      switch (value)
      {
        case KnownWcfServiceHost.Core: return "Core.svc";
        case KnownWcfServiceHost.FileStorage: return "FileStorage.svc";
      }
      throw new ArgumentException("Unknown KnownWcfServiceHost: " + value);
    }

    public static string ConvertToFileName(KnownWcfServiceHost? value)
    {
      if (value == null) return null;
      return ConvertToFileName(value.Value);
    }

    public static string ConvertToRelativePath(this KnownWcfServiceHost value, bool isSecure)
    {
      // Example: FileStorage with isSecure true gives "FileStorage.svc/s", and with isSecure false
      // gives "FileStorage.svc".
      return isSecure ? (ConvertToFileName(value) + SecureServiceSuffix) : ConvertToFileName(value);
    }

    public static string ConvertToRelativePath(KnownWcfServiceHost? value, bool isSecure)
    {
      if (value == null) return null;
      return ConvertToRelativePath(value.Value, isSecure);
    }
  }
}
