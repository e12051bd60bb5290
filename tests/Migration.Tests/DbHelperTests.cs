/*
 * Runs the migration API's SQL CE operations (create, upgrade with backup, backup and restore,
 * copy and delete) against .sdf files under a temporary folder made for each test class instance.
 * The results are checked through the database metadata and by comparing serialized records. Seed
 * fills a database through a handler with one record of each kind. Records turns every
 * non-metadata record into DataContractSerializer XML, so two databases compare as lists of
 * strings. xUnit creates one instance per test, so each test gets its own folder, and Dispose
 * removes that folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Xml;
using Weldefen.CoolendarMigrationApi.Data;
using Weldefen.CoolendarMigrationApi.Data.Coolendar2;
using Weldefen.CoolendarMigrationApi.DataContracts;
using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;
using Xunit;
using Task = Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2.Task;

namespace Migration.Tests
{
    /// <summary>
    /// The installer's jobs on the calendar database (DbHelper over SQL CE), on files in a
    /// temporary folder; then the SQL CE behaviour the server's plug-ins rely on, on a database
    /// made by those jobs.
    /// </summary>
    public class DbHelperTests : IDisposable
    {
        /// <summary>
        /// These are the two schema versions used: 2.0.0 is the older source for the upgrade and
        /// copy tests, and 2.0.1 is the version everything ends at.
        /// </summary>
        private static readonly Version V200 = new Version(2, 0, 0);
        private static readonly Version V201 = new Version(2, 0, 1);
        /// <summary>
        /// A new Guid for each instance keeps tests from sharing files; the "N" format gives 32 hex
        /// digits without hyphens, which are safe in a folder name.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Migration.Tests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The existence check comes first because Directory.Delete throws on a missing folder;
            // the recursive delete also removes the File Database subfolder and any backup files.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        // The installer's SQL CE connection string (003 CoolendarDbSqlCeConnectionStringFormat).
        private string ConnectionString(string name)
        {
            // For example, the name "Source" gives the path ...\Migration.Tests.<guid>\File
            // Database\Source.sdf, with the same size limit and enlist setting for every database.
            return string.Format("Data Source={0};Max Database Size=4000;enlist=true", Path.Combine(folder, "File Database", name + ".sdf"));
        }

        private static void Seed(string connectionString, Version version)
        {
            // A fixed timestamp keeps the serialized records equal between runs and between
            // databases; the schedule and task dates are offsets from it.
            var created = new DateTime(2020, 3, 4, 5, 6, 7);
            // The handler is opened for the version the database was created with. IsElledor is
            // false, matching what the metadata test reads back from a created database.
            using (var handler = SupportedDbms.SqlCe.CreateCoolendarDbHandler(connectionString, version, false))
            {
                // Each record goes through ApplyDataContract in array order. The calendar rows
                // share the key 3 and the schedule rows share the key 7, and the next-key records
                // carry 10, 20 and 4.
                foreach (var record in new DataContractBase[]
                {
                    new CalendarNextKey(10),
                    new Calendar(null, 3, 1, "Work", null, true, Color.FromArgb(255, 1, 2, 3), created),
                    new CalendarUserSetting(3, 2, null, Color.FromArgb(128, 4, 5, 6), true),
                    new CalendarSharedGroup(3, 5, 'W'),
                    new ScheduleNextKey(20),
                    new Schedule(null, false, created.AddDays(1), created.AddDays(1).AddHours(2), 7, "Meeting", "Room 1", 1, false, false, false, true, created),
                    new ScheduleRepeat(null, created.AddDays(1), true, created.AddDays(1), 7, 'W', null, "0100000", 1),
                    new ScheduleCalendar(7, 3),
                    new TaskNextKey(4),
                    new Task(1, 2, "Call back", false, true, null, created.AddDays(2), created),
                    new ServerConfig("Mode", "1"),
                })
                    handler.ApplyDataContract(record);
            }
        }

        /// <summary>Every record of the database, as the backup writes it, metadata rows left out.</summary>
        private static List<string> Records(string connectionString)
        {
            // The version and IsElledor flag are read from the database itself, so the same helper
            // works before and after an upgrade.
            var metadata = SupportedDbms.SqlCe.GetCoolendarDbMetadata(connectionString);
            // A single serializer for the base type serves every record kind the handler
            // enumerates.
            var serializer = new DataContractSerializer(typeof(DataContractBase));
            using (var handler = SupportedDbms.SqlCe.CreateCoolendarDbHandler(connectionString, metadata.Version, metadata.IsElledor))
                return handler.GetDataContractEnumerable().Where(r => !(r is Metadata)).Select(r =>
                {
                    // Each record gets its own StringWriter and XmlWriter. The writer is disposed
                    // before the text is read, so the buffered XML has been flushed.
                    var text = new StringWriter();
                    using (var writer = XmlWriter.Create(text))
                        serializer.WriteObject(writer, r);
                    return text.ToString();
                }).ToList();
        }

        [Fact]
        public void CreateCoolendarDb_AsTheInstallerCallsIt_GivesTheVersionsMetadata()
        {
            var connectionString = ConnectionString("Coolendar2CoolendarDb");
            // Before creation, the metadata lookup on a missing file returns null rather than
            // throwing.
            Assert.Null(SupportedDbms.SqlCe.GetCoolendarDbMetadata(connectionString));

            SupportedDbms.SqlCe.CreateCoolendarDb(connectionString, V201);

            var metadata = SupportedDbms.SqlCe.GetCoolendarDbMetadata(connectionString);
            Assert.Equal(V201, metadata.Version);
            Assert.False(metadata.IsElledor);
            // GetFileDbFilePath maps the connection string back to the .sdf path, and that is the
            // file creation must have written.
            Assert.True(File.Exists(SupportedDbms.SqlCe.GetFileDbFilePath(connectionString)));

            // A bare file name is created in the working folder.
            var workingFolder = Environment.CurrentDirectory;
            // The working folder is moved to the database folder, so the bare Bare.sdf lands
            // inside the test folder and Dispose removes it.
            Environment.CurrentDirectory = Path.GetDirectoryName(SupportedDbms.SqlCe.GetFileDbFilePath(connectionString));
            try
            {
                SupportedDbms.SqlCe.CreateCoolendarDb("Data Source=Bare.sdf", V201);
                Assert.Equal(V201, SupportedDbms.SqlCe.GetCoolendarDbMetadata("Data Source=Bare.sdf").Version);
            }
            finally
            {
                // This is restored in finally because the current directory belongs to the whole
                // process, and other tests resolve relative paths against it.
                Environment.CurrentDirectory = workingFolder;
            }
        }

        [Fact]
        public void UpgradeCoolendarDb_From2p0p0_KeepsTheRowsAndNextKeys()
        {
            var connectionString = ConnectionString("Coolendar2CoolendarDb");
            SupportedDbms.SqlCe.CreateCoolendarDb(connectionString, V200);
            // The database is created and seeded at 2.0.0, so the upgrade has rows and next keys
            // to carry across.
            Seed(connectionString, V200);
            // This list, read at 2.0.0, is the reference the upgraded database must match record
            // for record.
            var before = Records(connectionString);

            var backupFile = Path.Combine(folder, "Coolendar2CoolendarDbBackup.gz");
            // The upgrade is given a backup path, and it must leave that file on disk as well as
            // move the version to 2.0.1.
            SupportedDbms.SqlCe.UpgradeCoolendarDb(connectionString, V201, backupFile);

            Assert.Equal(V201, SupportedDbms.SqlCe.GetCoolendarDbMetadata(connectionString).Version);
            Assert.True(File.Exists(backupFile));
            Assert.Equal(before, Records(connectionString));
            // The handler is cast to ICoolendar2DbHandler for the typed getters. The calendar next
            // key of 10 and the single task's content are the values Seed wrote.
            using (var handler = (ICoolendar2DbHandler)SupportedDbms.SqlCe.CreateCoolendarDbHandler(connectionString, V201, false))
            {
                Assert.Equal(10, handler.GetCalendarNextKey().Value);
                Assert.Equal("Call back", handler.GetTaskEnumerable().Single().Content);
            }
        }

        [Fact]
        public void BackupThenRestore_IntoAnEmptyDatabase_GivesTheSameRows()
        {
            var source = ConnectionString("Source");
            SupportedDbms.SqlCe.CreateCoolendarDb(source, V201);
            Seed(source, V201);
            var backupFile = Path.Combine(folder, "backup.gz");

            SupportedDbms.SqlCe.BackupCoolendarDb(source, backupFile);
            var target = ConnectionString("Target");
            // Restore goes to a name that was never created; the refusal test below shows an empty
            // target is required.
            SupportedDbms.SqlCe.RestoreCoolendarDb(target, backupFile);

            Assert.Equal(V201, SupportedDbms.SqlCe.GetCoolendarDbMetadata(target).Version);
            Assert.Equal(Records(source), Records(target));
            // Seed applies eleven records, and this count pins the total the backup carries
            // across, so a change to what a created database holds changes the number.
            Assert.Equal(13, Records(target).Count);
        }

        [Fact]
        public void RestoreCoolendarDb_WhereADatabaseExists_IsRefused()
        {
            var source = ConnectionString("Source");
            SupportedDbms.SqlCe.CreateCoolendarDb(source, V201);
            var backupFile = Path.Combine(folder, "backup.gz");
            SupportedDbms.SqlCe.BackupCoolendarDb(source, backupFile);

            // Restoring onto the source, which already holds a database, throws before anything is
            // written, with a message that names the connection string.
            var exception = Assert.Throws<InvalidOperationException>(() => SupportedDbms.SqlCe.RestoreCoolendarDb(source, backupFile));
            Assert.Equal("CoolendarDb is installed with the connection string = " + source, exception.Message);
        }

        [Fact]
        public void CopyCoolendarDb_FromAnOlderVersion_GivesTheTargetVersionWithTheRows()
        {
            var source = ConnectionString("Source");
            SupportedDbms.SqlCe.CreateCoolendarDb(source, V200);
            Seed(source, V200);
            var target = ConnectionString("Target");

            // The target DBMS and version are passed separately from the source, so the rows move
            // from a 2.0.0 database into a new 2.0.1 one.
            SupportedDbms.SqlCe.CopyCoolendarDb(source, SupportedDbms.SqlCe, target, V201);

            Assert.Equal(V201, SupportedDbms.SqlCe.GetCoolendarDbMetadata(target).Version);
            Assert.Equal(Records(source), Records(target));
        }

        [Fact]
        public void DeleteCoolendarDb_DropsTheSchema()
        {
            var connectionString = ConnectionString("Coolendar2CoolendarDb");
            // Deleting where no database exists returns false rather than throwing.
            Assert.False(SupportedDbms.SqlCe.DeleteCoolendarDb(connectionString));
            SupportedDbms.SqlCe.CreateCoolendarDb(connectionString, V201);
            Seed(connectionString, V201);

            // This returns true when a schema was there to drop, and afterwards the metadata
            // lookup finds no database.
            Assert.True(SupportedDbms.SqlCe.DeleteCoolendarDb(connectionString));

            Assert.Null(SupportedDbms.SqlCe.GetCoolendarDbMetadata(connectionString));
            SupportedDbms.SqlCe.CreateCoolendarDb(connectionString, V201);
            // Recreating on the same file shows that no seeded row survived. Only records whose
            // XML contains NextKey may remain, since a new database may start with those.
            Assert.Empty(Records(connectionString).Where(r => !r.Contains("NextKey")));
        }
    }
}
