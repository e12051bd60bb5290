/*
 * Defines the serializable records that the migration API exchanges. An abstract base class finds
 * every class under its namespace and reports them to DataContractSerializer as known types. It
 * also resets defaults before each object is deserialized. The derived classes in the Coolendar2
 * namespace hold calendars, files, folders, tasks, schedules, sharing rows, key-to-Guid maps and
 * next-key counters. The classes in the base namespace hold database metadata and configuration
 * pairs. Each derived class takes all of its values in its constructor, and the serializer fills
 * the private setters directly when reading.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Weldefen.CoolendarMigrationApi.DataContracts
{
    /// <summary>
    /// The KnownType attribute names a static method that the serializer calls by reflection. That
    /// method must take no parameters and return an IEnumerable&lt;Type&gt;. Renaming it without
    /// changing this string fails at runtime, not at compile time.
    /// </summary>
    [DataContract]
    [KnownType("GetKnownDerivedTypes")]
    public abstract class DataContractBase
    {
        /// <summary>
        /// This array is filled once by the static constructor. The same array is then returned to
        /// every serializer that asks for known types.
        /// </summary>
        private static readonly Type[] KnownDerivedTypes;
        /// <summary>
        /// Runs once before the type is first used, so the reflection scan happens only once. The
        /// namespace test is a string prefix match, so classes in the Coolendar2 sub-namespace are
        /// included along with those declared directly in the base namespace.
        /// </summary>
        static DataContractBase()
        {
            var types = new System.Collections.Generic.List<Type>();

            var dataContractNamespace = typeof (DataContractBase).Namespace;
            var dataContractType = typeof (DataContractBase);
            // GetExecutingAssembly is the assembly containing this code. Contract classes declared
            // in any other assembly are never added, even if they derive from this base.
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
            {
                // The namespace null check covers types in the global namespace, where StartsWith
                // would throw. Derivation from the base is not tested, so any class in the
                // namespace tree passes. For example, Coolendar2.Calendar's namespace begins with
                // the base namespace string, so it is added. The base type itself is the one class
                // excluded.
                if (type.IsClass && type.Namespace != null && type.Namespace.StartsWith(dataContractNamespace) && (type != dataContractType))
                {
                    types.Add(type);
                }
            }

            // Fixes the result as an array, so later callers get the same scanned set.
            KnownDerivedTypes = types.ToArray();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors on the types it deserializes. Setup
        /// placed here or in derived constructors therefore never reaches incoming objects.
        /// </summary>
        public DataContractBase() {}

        /// <summary>
        /// Being private does not stop the serializer from calling it, because it finds the method
        /// by the name given in the attribute.
        /// </summary>
        private static Type[] GetKnownDerivedTypes()
        {
            return KnownDerivedTypes;
        }

        /// <summary>
        /// A hook for derived types to set starting values. The base version does nothing, and no
        /// class here overrides it. Deserialized members therefore start at CLR defaults (null, 0,
        /// false) until the serializer assigns them.
        /// </summary>
        public virtual void ResetToDefaults()
        {
        }

        /// <summary>
        /// The serializer calls this before reading any data member. Because constructors are
        /// skipped, it is the only point where defaults reach an incoming object. Members missing
        /// from the payload keep whatever ResetToDefaults left.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            // The call is virtual, so an override in a derived class runs even though that class's
            // constructor never did.
            ResetToDefaults();
        }
    }
}

namespace Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2
{
    /// <summary>
    /// A calendar record. Its private setters keep the values read-only to other code while still
    /// letting the serializer assign them. ServerKey is nullable, so a calendar can be sent without
    /// one.
    /// </summary>
    [DataContract]
    public class Calendar : DataContractBase
    {
        /// <summary>
        /// Arguments are copied as given, with no checks. A null name or description is stored as
        /// null.
        /// </summary>
        public Calendar(int? serverKey, int calendarKey, int ownerKey, string name, string description, bool defaultIsImportant, Color defaultColor, DateTime createDate)
        {
            ServerKey = serverKey;
            CalendarKey = calendarKey;
            OwnerKey = ownerKey;
            Name = name;
            Description = description;
            DefaultIsImportant = defaultIsImportant;
            DefaultColor = defaultColor;
            CreateDate = createDate;
        }

        [DataMember]
        public int? ServerKey { get; private set; }

        [DataMember]
        public int CalendarKey { get; private set; }

        [DataMember]
        public int OwnerKey { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Description { get; private set; }

        [DataMember]
        public bool DefaultIsImportant { get; private set; }

        /// <summary>
        /// The colour is a WPF System.Windows.Media.Color struct, so this assembly depends on WPF's
        /// media types.
        /// </summary>
        [DataMember]
        public Color DefaultColor { get; private set; }

        [DataMember]
        public DateTime CreateDate { get; private set; }
    }

    /// <summary>
    /// Per-user settings for a calendar. IsImportant and Color are nullable, so a row can carry no
    /// value for them, unlike Calendar's non-nullable defaults.
    /// </summary>
    [DataContract]
    public class CalendarUserSetting : DataContractBase
    {
        public CalendarUserSetting(int calendarKey, int userKey, bool? isImportant, Color? color, bool isInUse)
        {
            CalendarKey = calendarKey;
            UserKey = userKey;
            IsImportant = isImportant;
            Color = color;
            IsInUse = isInUse;
        }

        [DataMember]
        public int CalendarKey { get; private set; }

        [DataMember]
        public int UserKey { get; private set; }

        [DataMember]
        public bool? IsImportant { get; private set; }
        
        [DataMember]
        public Color? Color { get; private set; }

        [DataMember]
        public bool IsInUse { get; private set; }
    }

    /// <summary>
    /// Links a calendar to a group with a single-character Authority. No set of allowed characters
    /// is enforced here.
    /// </summary>
    [DataContract]
    public class CalendarSharedGroup : DataContractBase
    {
        public CalendarSharedGroup(int calendarKey, int groupKey, char authority)
        {
            CalendarKey = calendarKey;
            GroupKey = groupKey;
            Authority = authority;
        }

        [DataMember]
        public int CalendarKey { get; private set; }

        [DataMember]
        public int GroupKey { get; private set; }

        [DataMember]
        public char Authority { get; private set; }
    }

    /// <summary>
    /// The same shape as the group sharing row, keyed by user instead of group.
    /// </summary>
    [DataContract]
    public class CalendarSharedUser : DataContractBase
    {
        public CalendarSharedUser(int calendarKey, int userKey, char authority)
        {
            CalendarKey = calendarKey;
            UserKey = userKey;
            Authority = authority;
        }

        [DataMember]
        public int CalendarKey { get; private set; }

        [DataMember]
        public int UserKey { get; private set; }

        [DataMember]
        public char Authority { get; private set; }
    }
    
    /// <summary>
    /// Wraps one integer. FileInfoNextKey, FolderNextKey, TaskNextKey and ScheduleNextKey have the
    /// same shape. Each is a separate class, so each has its own contract name and the serializer
    /// can tell them apart among the known types.
    /// </summary>
    [DataContract]
    public class CalendarNextKey : DataContractBase
    {
        public CalendarNextKey(int value)
        {
            Value = value;
        }

        [DataMember]
        public int Value { get; private set; }
    }

    /// <summary>
    /// The four *TargetedFile classes each pair one target key with a FileInfoKey. They differ only
    /// in which key is the target.
    /// </summary>
    [DataContract]
    public class FileLinkFolderTargetedFile : DataContractBase
    {
        public FileLinkFolderTargetedFile(int folderKey, int fileInfoKey)
        {
            FolderKey = folderKey;
            FileInfoKey = fileInfoKey;
        }

        [DataMember]
        public int FolderKey { get; private set; }

        [DataMember]
        public int FileInfoKey { get; private set; }
    }

    [DataContract]
    public class FileLinkTaskTargetedFile : DataContractBase
    {
        public FileLinkTaskTargetedFile(int taskKey, int fileInfoKey)
        {
            TaskKey = taskKey;
            FileInfoKey = fileInfoKey;
        }

        [DataMember]
        public int TaskKey { get; private set; }

        [DataMember]
        public int FileInfoKey { get; private set; }
    }

    [DataContract]
    public class FileLinkScheduleTargetedFile : DataContractBase
    {
        public FileLinkScheduleTargetedFile(int scheduleKey, int fileInfoKey)
        {
            ScheduleKey = scheduleKey;
            FileInfoKey = fileInfoKey;
        }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public int FileInfoKey { get; private set; }
    }

    [DataContract]
    public class FileLinkCalendarTargetedFile : DataContractBase
    {
        public FileLinkCalendarTargetedFile(int calendarKey, int fileInfoKey)
        {
            CalendarKey = calendarKey;
            FileInfoKey = fileInfoKey;
        }

        [DataMember]
        public int CalendarKey { get; private set; }

        [DataMember]
        public int FileInfoKey { get; private set; }
    }

    /// <summary>
    /// Pairs a folder key with a parent key, with no check that the parent exists.
    /// </summary>
    [DataContract]
    public class FolderParentKeyExceptRootFolder : DataContractBase
    {
        public FolderParentKeyExceptRootFolder(int folderKey, int parentKey)
        {
            FolderKey = folderKey;
            ParentKey = parentKey;
        }

        [DataMember]
        public int FolderKey { get; private set; }

        [DataMember]
        public int ParentKey { get; private set; }
    }

    [DataContract]
    public class FileInfoNextKey : DataContractBase
    {
        public FileInfoNextKey(int value)
        {
            Value = value;
        }

        [DataMember]
        public int Value { get; private set; }
    }

    [DataContract]
    public class FolderNextKey : DataContractBase
    {
        public FolderNextKey(int value)
        {
            Value = value;
        }

        [DataMember]
        public int Value { get; private set; }
    }

    /// <summary>
    /// Names its target with a TargetType string plus an int key rather than a typed key, so one
    /// shape covers all targets.
    /// </summary>
    [DataContract]
    public class FileLink : DataContractBase
    {
        public FileLink(string targetType, int targetKey, int fileInfoKey, int ownerKey, DateTime createDate)
        {
            TargetType = targetType;
            TargetKey = targetKey;
            FileInfoKey = fileInfoKey;
            OwnerKey = ownerKey;
            CreateDate = createDate;
        }

        [DataMember]
        public string TargetType { get; private set; }

        [DataMember]
        public int TargetKey { get; private set; }

        [DataMember]
        public int FileInfoKey { get; private set; }

        [DataMember]
        public int OwnerKey { get; private set; }

        [DataMember]
        public DateTime CreateDate { get; private set; }
    }

    /// <summary>
    /// This class shares its simple name with System.IO.FileInfo. Code that imports both namespaces
    /// must qualify it. Size is a long, so values beyond the int range fit.
    /// </summary>
    [DataContract]
    public class FileInfo : DataContractBase
    {
        public FileInfo(int? serverKey, int fileInfoKey, int ownerKey, string name, long size, bool isUploaded, DateTime createDate)
        {
            ServerKey = serverKey;
            FileInfoKey = fileInfoKey;
            OwnerKey = ownerKey;
            Name = name;
            Size = size;
            IsUploaded = isUploaded;
            CreateDate = createDate;
        }

        [DataMember]
        public int? ServerKey { get; private set; }

        [DataMember]
        public int FileInfoKey { get; private set; }

        [DataMember]
        public int OwnerKey { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public long Size { get; private set; }

        [DataMember]
        public bool IsUploaded { get; private set; }

        [DataMember]
        public DateTime CreateDate { get; private set; }
    }

    /// <summary>
    /// Links a folder to a user with a char Authority that is stored as given.
    /// </summary>
    [DataContract]
    public class FolderSharedUser : DataContractBase
    {
        public FolderSharedUser(int folderKey, int userKey, char authority)
        {
            FolderKey = folderKey;
            UserKey = userKey;
            Authority = authority;
        }

        [DataMember]
        public int FolderKey { get; private set; }

        [DataMember]
        public int UserKey { get; private set; }

        [DataMember]
        public char Authority { get; private set; }
    }

    /// <summary>
    /// The group counterpart of FolderSharedUser.
    /// </summary>
    [DataContract]
    public class FolderSharedGroup : DataContractBase
    {
        public FolderSharedGroup(int folderKey, int groupKey, char authority)
        {
            FolderKey = folderKey;
            GroupKey = groupKey;
            Authority = authority;
        }

        [DataMember]
        public int FolderKey { get; private set; }

        [DataMember]
        public int GroupKey { get; private set; }

        [DataMember]
        public char Authority { get; private set; }
    }

    /// <summary>
    /// A folder record. ParentKey is a plain int, so every instance carries some parent value, even
    /// where the serializer supplies only a default.
    /// </summary>
    [DataContract]
    public class Folder : DataContractBase
    {
        public Folder(int? serverKey, int parentKey, int folderKey, int ownerKey, string name, string description, DateTime createDate)
        {
            ServerKey = serverKey;
            ParentKey = parentKey;
            FolderKey = folderKey;
            OwnerKey = ownerKey;
            Name = name;
            Description = description;
            CreateDate = createDate;
        }

        [DataMember]
        public int? ServerKey { get; private set; }

        [DataMember]
        public int ParentKey { get; private set; }

        [DataMember]
        public int FolderKey { get; private set; }

        [DataMember]
        public int OwnerKey { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Description { get; private set; }

        [DataMember]
        public DateTime CreateDate { get; private set; }
    }

    [DataContract]
    public class TaskNextKey : DataContractBase
    {
        public TaskNextKey(int value)
        {
            Value = value;
        }

        [DataMember]
        public int Value { get; private set; }
    }

    [DataContract]
    public class ScheduleNextKey : DataContractBase
    {
        public ScheduleNextKey(int value)
        {
            Value = value;
        }

        [DataMember]
        public int Value { get; private set; }
    }

    /// <summary>
    /// Maps an integer user key to a Guid.
    /// </summary>
    [DataContract]
    public class UserKeyGuid : DataContractBase
    {
        public UserKeyGuid(int userKey, Guid guid)
        {
            UserKey = userKey;
            Guid = guid;
        }

        [DataMember]
        public int UserKey { get; private set; }

        [DataMember]
        public Guid Guid { get; private set; }
    }

    /// <summary>
    /// Maps an integer rank key to a Guid.
    /// </summary>
    [DataContract]
    public class RankKeyGuid : DataContractBase
    {
        public RankKeyGuid(int rankKey, Guid guid)
        {
            RankKey = rankKey;
            Guid = guid;
        }

        [DataMember]
        public int RankKey { get; private set; }

        [DataMember]
        public Guid Guid { get; private set; }
    }

    /// <summary>
    /// Maps an integer group key to a Guid.
    /// </summary>
    [DataContract]
    public class GroupKeyGuid : DataContractBase
    {
        public GroupKeyGuid(int groupKey, Guid guid)
        {
            GroupKey = groupKey;
            Guid = guid;
        }

        [DataMember]
        public int GroupKey { get; private set; }

        [DataMember]
        public Guid Guid { get; private set; }
    }

    /// <summary>
    /// Shares its simple name with System.Threading.Tasks.Task, so files importing both need
    /// qualification. Unlike Calendar, Folder, FileInfo and Schedule, it has no ServerKey.
    /// </summary>
    [DataContract]
    public class Task : DataContractBase
    {
        public Task(int ownerKey, int taskKey, string content, bool isCompleted, bool isImportant, Color? color, DateTime? dueDate, DateTime createDate)
        {
            OwnerKey = ownerKey;
            TaskKey = taskKey;
            Content = content;
            IsCompleted = isCompleted;
            IsImportant = isImportant;
            Color = color;
            DueDate = dueDate;
            CreateDate = createDate;
        }

        [DataMember]
        public int OwnerKey { get; private set; }

        [DataMember]
        public int TaskKey { get; private set; }

        [DataMember]
        public string Content { get; private set; }

        [DataMember]
        public bool IsCompleted { get; private set; }

        [DataMember]
        public bool IsImportant { get; private set; }

        [DataMember]
        public Color? Color { get; private set; }

        /// <summary>
        /// Null means the task has no due date. CreateDate, by contrast, is always a value.
        /// </summary>
        [DataMember]
        public DateTime? DueDate { get; private set; }

        [DataMember]
        public DateTime CreateDate { get; private set; }
    }

    /// <summary>
    /// Links a schedule to a user. Unlike the calendar and folder sharing rows, it has no
    /// Authority.
    /// </summary>
    [DataContract]
    public class ScheduleSharedUser : DataContractBase
    {
        public ScheduleSharedUser(int scheduleKey, int userKey)
        {
            ScheduleKey = scheduleKey;
            UserKey = userKey;
        }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public int UserKey { get; private set; }
    }

    /// <summary>
    /// Links a schedule to a group, with no Authority.
    /// </summary>
    [DataContract]
    public class ScheduleSharedGroup : DataContractBase
    {
        public ScheduleSharedGroup(int scheduleKey, int groupKey)
        {
            ScheduleKey = scheduleKey;
            GroupKey = groupKey;
        }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public int GroupKey { get; private set; }
    }

    /// <summary>
    /// Links a schedule to a calendar.
    /// </summary>
    [DataContract]
    public class ScheduleCalendar : DataContractBase
    {
        public ScheduleCalendar(int scheduleKey, int calendarKey)
        {
            ScheduleKey = scheduleKey;
            CalendarKey = calendarKey;
        }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public int CalendarKey { get; private set; }
    }

    /// <summary>
    /// Mirrors CalendarUserSetting without IsInUse. Its nullable members can be left without a
    /// value in the same way.
    /// </summary>
    [DataContract]
    public class ScheduleUserSetting : DataContractBase
    {
        public ScheduleUserSetting(int scheduleKey, int userKey, bool? isImportant, Color? color)
        {
            ScheduleKey = scheduleKey;
            UserKey = userKey;
            IsImportant = isImportant;
            Color = color;
        }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public int UserKey { get; private set; }

        [DataMember]
        public bool? IsImportant { get; private set; }

        [DataMember]
        public Color? Color { get; private set; }
    }

    /// <summary>
    /// Pairs a schedule key with an integer Position. Nothing here checks the range of that value.
    /// </summary>
    [DataContract]
    public class ScheduleRepeatException : DataContractBase
    {
        public ScheduleRepeatException(int scheduleKey, int position)
        {
            ScheduleKey = scheduleKey;
            Position = position;
        }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public int Position { get; private set; }
    }

    /// <summary>
    /// A repetition rule for a schedule. EndDate is a non-nullable DateTime, so a value must be
    /// supplied even when IsInfinite is true.
    /// </summary>
    [DataContract]
    public class ScheduleRepeat : DataContractBase
    {
        /// <summary>
        /// Copies all nine arguments as given. The char interval fields and the day-of-week string
        /// are not validated.
        /// </summary>
        public ScheduleRepeat(int? serverKey, DateTime startDate, bool isInfinite, DateTime endDate, int scheduleKey, char intervalType, char? intervalSubtype, string intervalDayOfWeeks, int interval)
        {
            ServerKey = serverKey;
            StartDate = startDate;
            IsInfinite = isInfinite;
            EndDate = endDate;
            ScheduleKey = scheduleKey;
            IntervalType = intervalType;
            IntervalSubtype = intervalSubtype;
            IntervalDayOfWeeks = intervalDayOfWeeks;
            Interval = interval;
        }
        
        [DataMember]
        public int? ServerKey { get; private set; }

        [DataMember]
        public DateTime StartDate { get; private set; }

        [DataMember]
        public bool IsInfinite { get; private set; }

        [DataMember]
        public DateTime EndDate { get; private set; }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public char IntervalType { get; private set; }

        /// <summary>
        /// Nullable, unlike IntervalType, so a rule may carry no subtype.
        /// </summary>
        [DataMember]
        public char? IntervalSubtype { get; private set; }
        
        [DataMember]
        public string IntervalDayOfWeeks { get; private set; }
        
        [DataMember]
        public int Interval { get; private set; }
    }

    /// <summary>
    /// A schedule record. Dates and flags are stored independently, so nothing here forces
    /// StartDate to be before EndDate.
    /// </summary>
    [DataContract]
    public class Schedule : DataContractBase
    {
        public Schedule(int? serverKey, bool isShort, DateTime startDate, DateTime endDate, int scheduleKey, string name, string description, int ownerKey, bool isAllDay, bool isAnniversary, bool isHoliday, bool defaultIsImportant, DateTime createDate)
        {
            ServerKey = serverKey;
            IsShort = isShort;
            StartDate = startDate;
            EndDate = endDate;
            ScheduleKey = scheduleKey;
            Name = name;
            Description = description;
            OwnerKey = ownerKey;
            IsAllDay = isAllDay;
            IsAnniversary = isAnniversary;
            IsHoliday = isHoliday;
            DefaultIsImportant = defaultIsImportant;
            CreateDate = createDate;
        }

        [DataMember]
        public int? ServerKey { get; private set; }
        
        [DataMember]
        public bool IsShort { get; private set; }

        [DataMember]
        public DateTime StartDate { get; private set; }

        [DataMember]
        public DateTime EndDate { get; private set; }

        [DataMember]
        public int ScheduleKey { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Description { get; private set; }

        [DataMember]
        public int OwnerKey { get; private set; }

        [DataMember]
        public bool IsAllDay { get; private set; }

        [DataMember]
        public bool IsAnniversary { get; private set; }

        [DataMember]
        public bool IsHoliday { get; private set; }

        [DataMember]
        public bool DefaultIsImportant { get; private set; }
        
        [DataMember]
        public DateTime CreateDate { get; private set; }
    }
}

namespace Weldefen.CoolendarMigrationApi.DataContracts
{
    /// <summary>
    /// Metadata about a source database. Version is a reference type, so it can be null when passed
    /// in or deserialized.
    /// </summary>
    [DataContract]
    public class CoolendarDbMetadata : DataContractBase
    {
        public CoolendarDbMetadata(Version version, bool isElledor)
        {
            Version = version;
            IsElledor = isElledor;
        }

        [DataMember]
        public Version Version { get; private set; }

        [DataMember]
        public bool IsElledor { get; private set; }
    }

    /// <summary>
    /// A name/value string pair tied to a user key. Both strings are stored as given.
    /// </summary>
    [DataContract]
    public class ServerUserConfig : DataContractBase
    {
        public ServerUserConfig(int userKey, string name, string value)
        {
            UserKey = userKey;
            Name = name;
            Value = value;
        }

        [DataMember]
        public int UserKey { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Value { get; private set; }
    }

    /// <summary>
    /// A name/value pair with no user key.
    /// </summary>
    [DataContract]
    public class ServerConfig : DataContractBase
    {
        public ServerConfig(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Value { get; private set; }
    }
}

namespace Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2
{
    /// <summary>
    /// Declared in the Coolendar2 namespace even though it follows base-namespace classes. The
    /// known-type scan goes by namespace, so where it sits in the file does not matter. Its
    /// ServerKey is a non-nullable int, unlike the nullable ServerKey members above.
    /// </summary>
    [DataContract]
    public class ServerKeyGuid : DataContractBase
    {
        public ServerKeyGuid(int serverKey, Guid guid)
        {
            ServerKey = serverKey;
            Guid = guid;
        }

        [DataMember]
        public int ServerKey { get; private set; }

        [DataMember]
        public Guid Guid { get; private set; }
    }
}

namespace Weldefen.CoolendarMigrationApi.DataContracts
{
    /// <summary>
    /// A plain name/value string pair in the base namespace. It is picked up by the same known-type
    /// scan.
    /// </summary>
    [DataContract]
    public class Metadata : DataContractBase
    {
        public Metadata(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Value { get; private set; }
    }
}
