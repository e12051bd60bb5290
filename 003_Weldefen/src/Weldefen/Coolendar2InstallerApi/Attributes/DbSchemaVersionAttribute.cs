/*
 * Assembly-level attribute, allowed once per assembly and not inherited, that carries a database
 * schema version string which must not be null.
 */
using System;

namespace Weldefen.Coolendar2InstallerApi.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public class DbSchemaVersionAttribute : System.Attribute
    {
        public DbSchemaVersionAttribute(string version)
        {
            if (null == version) throw new ArgumentNullException("version");
            Version = version;
        }

        public string Version { get; private set; }
    }
}
