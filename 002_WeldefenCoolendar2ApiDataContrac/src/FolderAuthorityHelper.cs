/*
 * Maps FolderAuthority values to and from the single-character codes 'R' and 'W'. The nullable and
 * string overloads turn null into null and hand everything else to the char-based switches, so all
 * mapping rules live in those two methods. Unknown characters, strings whose length is not one,
 * and unmapped enum values all throw ArgumentException.
 */
using System;

namespace Weldefen.Coolendar2Api.DataContracts
{
  public static class FolderAuthorityHelper
  {
    public static FolderAuthority ConvertFrom(char value)
    {
      switch (value)
      {
        // Matching is case-sensitive: 'r' or 'w' fall through to the default branch and throw.
        case 'R': return FolderAuthority.Read;
        case 'W': return FolderAuthority.Write;

        default:
          throw new ArgumentException("Unknown FolderAuthority Character: " + value);
      }
    }

    public static FolderAuthority? ConvertFrom(char? value)
    {
      if (value == null) return null;
      return ConvertFrom(value.Value);
    }

    public static FolderAuthority? ConvertFrom(string value)
    {
      if (value == null) return null;
      // An empty or multi-character string is rejected rather than truncated: "RW" throws, while
      // "W" yields Write.
      if (value.Length != 1) throw new ArgumentException("Unknown FolderAuthority Character: " + value);
      return ConvertFrom(value[0]);
    }

    public static char ConvertToChar(this FolderAuthority value)
    {
      switch (value)
      {
        case FolderAuthority.Read:  return 'R';
        case FolderAuthority.Write: return 'W';

        default:
          throw new ArgumentException("Unknown FolderAuthority: " + value);
      }
    }

    public static char? ConvertToChar(FolderAuthority? value)
    {
      if (value == null) return null;
      return ConvertToChar(value.Value);
    }

    public static string ConvertToString(this FolderAuthority value)
    {
      // The result is always one character long, so it round-trips through ConvertFrom(string).
      return ConvertToChar(value).ToString();
    }

    public static string ConvertToString(FolderAuthority? value)
    {
      if (value == null) return null;
      return ConvertToString(value.Value);
    }
  }
}
