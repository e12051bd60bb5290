/*
 * Checks DataConstraint.Validate. With nothing configured it accepts any string, including null,
 * empty and very long ones. A configured limit that is broken throws ArgumentException, whose
 * message names the member and the rule.
 */
using System;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Xunit;

namespace Common.Tests
{
    public class DataConstraintTests
    {
        [Fact]
        public void UnconfiguredConstraintAcceptsAnything()
        {
            var constraint = new DataConstraint();
            constraint.Validate("Value", null);
            constraint.Validate("Value", "");
            constraint.Validate("Value", new string('x', 100000));
        }

        [Theory]
        [InlineData(null, "must be filled")]
        [InlineData("", "must be filled")]
        [InlineData("ab", "minimum length of 3")]
        [InlineData("abcdef", "maximum length of 5")]
        public void LengthLimits(string value, string message)
        {
            // Both length bounds are inclusive: "abc" at 3 and "abcde" at 5 pass, while null and
            // "" both fail as "must be filled".
            var constraint = new DataConstraint { Nullable = false, MinimumLength = 3, MaximumLength = 5 };
            constraint.Validate("Name", "abc");
            constraint.Validate("Name", "abcde");
            // The message must begin with the member name followed by a space, e.g. "Name ...".
            var e = Assert.Throws<ArgumentException>(() => constraint.Validate("Name", value));
            Assert.StartsWith("Name ", e.Message);
            Assert.Contains(message, e.Message);
        }

        [Theory]
        [InlineData(-1, "greater than or equal to 0")]
        [InlineData(32768, "less than or equal to 32767")]
        [InlineData("12a", "non-integer")]
        [InlineData("1.5", "non-integer")]
        public void NumberLimits(object value, string message)
        {
            // Numbers are checked whether given as an int or as text, so "32767" passes at the
            // upper bound. A null int? passes, and "1.5" fails as non-integer rather than being
            // rounded.
            var constraint = new DataConstraint { OnlyInteger = true, MinimumNumber = 0, MaximumNumber = 32767 };
            constraint.Validate("Position", 0);
            constraint.Validate("Position", "32767");
            constraint.Validate("Position", (int?)null);
            var e = Assert.Throws<ArgumentException>(() => constraint.Validate("Position", value));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void NumberLimitRejectsText()
        {
            // Without OnlyInteger, a fraction such as "2.5" is allowed; only text that cannot be
            // read as a number, like "two", fails as "non-number".
            var constraint = new DataConstraint { MinimumNumber = 0 };
            constraint.Validate("Ratio", "2.5");
            var e = Assert.Throws<ArgumentException>(() => constraint.Validate("Ratio", "two"));
            Assert.Contains("non-number", e.Message);
        }
    }
}
