using System;
using System.Globalization;
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts.Data
{
    /// <summary>
    /// Limits for one value, built once per type and checked by Validate. A new constraint accepts
    /// anything, null included; each property set narrows it.
    /// </summary>
    public class DataConstraint
    {
        public DataConstraint()
        {
            Nullable = true;
        }

        /// <summary>
        /// False rejects null and the empty string.
        /// </summary>
        public bool Nullable { get; set; }

        public int? MinimumLength { get; set; }

        public int? MaximumLength { get; set; }

        /// <summary>
        /// The value's text must be a whole number (an optional sign and digits).
        /// </summary>
        public bool OnlyInteger { get; set; }

        public decimal? MinimumNumber { get; set; }

        public decimal? MaximumNumber { get; set; }

        /// <summary>
        /// Checks value against every limit set. Numbers are checked through their invariant
        /// text, so strings holding numbers are checked the same way as ints.
        /// </summary>
        /// <param name="name">The label shown in the message.</param>
        /// <exception cref="ArgumentException">value breaks a limit.</exception>
        public void Validate(string name, object value)
        {
            string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(text))
            {
                if (!Nullable) { throw new ArgumentException(string.Format(Resources.D_TheNameMustBeFilled, name)); }
                return;
            }

            if (MinimumLength != null && text.Length < MinimumLength.Value)
            { throw new ArgumentException(string.Format(Resources.D_TheNameMustHaveAtLeastTheMinimumCharacters, name, MinimumLength.Value)); }
            if (MaximumLength != null && text.Length > MaximumLength.Value)
            { throw new ArgumentException(string.Format(Resources.D_TheNameCanNotExceedTheMaximumLength, name, MaximumLength.Value)); }

            if (OnlyInteger)
            {
                string digits = text[0] == '-' || text[0] == '+' ? text.Substring(1) : text;
                if (digits.Length == 0 || !digits.All(c => c >= '0' && c <= '9'))
                { throw new ArgumentException(string.Format(Resources.D_TheNameContainsTheNonInteger, name)); }
            }

            if (MinimumNumber != null || MaximumNumber != null)
            {
                decimal number;
                if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                { throw new ArgumentException(string.Format(Resources.D_TheNameContainsTheNonNumber, name)); }
                if (MinimumNumber != null && number < MinimumNumber.Value)
                { throw new ArgumentException(string.Format(Resources.D_TheNameMustBeNumberGreaterThanOrEqualToTheValue, name, MinimumNumber.Value)); }
                if (MaximumNumber != null && number > MaximumNumber.Value)
                { throw new ArgumentException(string.Format(Resources.D_TheNameMustBeNumberLessThanOrEqualToTheValue, name, MaximumNumber.Value)); }
            }
        }
    }
}
