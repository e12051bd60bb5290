/*
 * Maps FileLinkTargetType values to and from two-character codes, and to display names from the
 * resource table. Parsing ignores case and returns null for null input. The nullable
 * ConvertToString overload also passes null through, so each code written by ConvertToString
 * parses back to the same value.
 */
namespace Weldefen.Coolendar2Api.DataContracts {
    using System;

    using Weldefen.Coolendar2Api.DataContracts.Properties;

    public static class FileLinkTargetTypeHelper {
        public static FileLinkTargetType? ConvertFrom(string value) {
            if (value == null) {
                return null;
            }
            // Upper-casing lets "c_" match "C_". Any other string, including an empty one, falls
            // through to the exception below.
            switch (value.ToUpper()) {
                case "C_":
                    return FileLinkTargetType.Calendar;
                case "S_":
                    return FileLinkTargetType.Schedule;
                case "T_":
                    return FileLinkTargetType.Task;
                case "F_":
                    return FileLinkTargetType.Folder;
            }
            throw new ArgumentException("Unknown FileLinkTargetType String: " + value);
        }

        public static string ConvertToString(this FileLinkTargetType value) {
            switch (value) {
                case FileLinkTargetType.Calendar:
                    return "C_";
                case FileLinkTargetType.Schedule:
                    return "S_";
                case FileLinkTargetType.Task:
                    return "T_";
                case FileLinkTargetType.Folder:
                    return "F_";
                // Reached only by a value outside the four named members, such as an integer cast
                // to the enum.
                default:
                    throw new ArgumentException("Unknown FileLinkTargetType: " + value);
            }
        }

        public static string ConvertToString(FileLinkTargetType? value) {
            return value == null ? null : value.Value.ConvertToString();
        }

        public static string ToLocalizedString(this FileLinkTargetType type) {
            switch (type) {
                case FileLinkTargetType.Calendar:
                    return Resources.N_Calendar;
                case FileLinkTargetType.Schedule:
                    return Resources.N_Schedule;
                case FileLinkTargetType.Task:
                    return Resources.N_Task;
                case FileLinkTargetType.Folder:
                    return Resources.N_Folder;
                default:
                    // Unlike the code conversions, unknown values don't throw here; they fall back
                    // to the enum's own name or number.
                    return type.ToString();
            }
        }
    }
}
