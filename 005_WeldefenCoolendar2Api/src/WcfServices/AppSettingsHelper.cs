/*
 * Reads named entries from the application's appSettings, treating blank entries as missing, and
 * converts them to bool, int or long. The public parsers share one path. GetValue enforces
 * presence and trims the value. Parse turns any conversion error into a
 * ConfigurationErrorsException that names the setting and keeps the original error as the inner
 * exception. Numbers are then checked against optional bounds.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.Configuration;
    using Weldefen.Coolendar2Api.Properties;

    /// <summary>
    /// appSettings の読み込み
    /// </summary>
    public static class AppSettingsHelper {
        /// <summary>
        /// 設定値を取得（必須の場合は存在チェック）
        /// </summary>
        private static string GetValue(string name, bool isRequired) {
            var value = ConfigurationManager.AppSettings[name];
            // A whitespace-only entry counts as missing, so a required setting written as "  " is
            // rejected like an absent one.
            if (string.IsNullOrWhiteSpace(value) && isRequired) {
                throw new ConfigurationErrorsException(string.Format(Resources.AppSettingsHelper_S_TheAppSettingMustExist, name));
            }
            // Surrounding spaces are removed before parsing, so " 30 " is read as "30".
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        /// <summary>
        /// 設定値を変換（失敗時は原因付きの例外）
        /// </summary>
        private static T Parse<T>(string name, string value, Func<string, T> parse) {
            try {
                return parse(value);
            }
            catch (Exception err) {
                // Any exception from the converter, such as a format or overflow error, is wrapped
                // so callers only need to catch ConfigurationErrorsException.
                throw new ConfigurationErrorsException(string.Format(Resources.AppSettingsHelper_N_TheAppSettingParsingErrorWithTheCause, name), err);
            }
        }

        /// <summary>
        /// 数値の設定値（無い場合は既定値、範囲チェックあり）
        /// </summary>
        private static T? ParseNumber<T>(string name, bool isRequired, T? min, T? max, T? defaultValue, Func<string, T> parse) where T : struct, IComparable<T> {
            var value = GetValue(name, isRequired);
            if (value == null) {
                // An absent optional setting returns the caller's default as is, without the bound
                // checks below.
                return defaultValue;
            }
            var result = Parse(name, value, parse);
            // Both bounds are inclusive and a null bound is skipped. Example: with min 1 and max
            // 100, "0" fails here, "101" fails the max check, and "1" and "100" pass.
            if (min != null && result.CompareTo(min.Value) < 0) {
                throw new ConfigurationErrorsException(string.Format(Resources.AppSettingsHelper_S_TheAppSettingMustBeGreaterThanOrEqualToTheValue, name, min.Value));
            }
            if (max != null && result.CompareTo(max.Value) > 0) {
                throw new ConfigurationErrorsException(string.Format(Resources.AppSettingsHelper_S_TheAppSettingMustBeLessThanOrEqualToTheValue, name, max.Value));
            }
            return result;
        }

        /// <summary>
        /// bool の設定値（無い場合は既定値）
        /// </summary>
        public static bool? ParseBool(string name, bool isRequired, bool? defaultValue) {
            var value = GetValue(name, isRequired);
            // bool.Parse accepts only "true" or "false", ignoring case. Values like "1" or "yes"
            // fail and are wrapped by Parse.
            return value == null ? defaultValue : Parse(name, value, bool.Parse);
        }

        /// <summary>
        /// int の設定値（無い場合は既定値）
        /// </summary>
        public static int? ParseInt(string name, bool isRequired, int? min, int? max, int? defaultValue) {
            return ParseNumber(name, isRequired, min, max, defaultValue, int.Parse);
        }

        /// <summary>
        /// long の設定値（無い場合は既定値）
        /// </summary>
        public static long? ParseLong(string name, bool isRequired, long? min, long? max, long? defaultValue) {
            return ParseNumber(name, isRequired, min, max, defaultValue, long.Parse);
        }
    }
}
