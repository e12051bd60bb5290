/*
 * Immutable name and value pair for one appSettings entry; both parts must be non-null, and the
 * private setters keep them fixed after construction.
 */
using System;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public class AppSetting
    {
        public AppSetting(string name, string value)
        {
            if (null == name) throw new ArgumentNullException("name");
            if (null == value) throw new ArgumentNullException("value");

            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
