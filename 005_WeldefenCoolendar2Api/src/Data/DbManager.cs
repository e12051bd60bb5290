/*
 * Loads calendars, schedules, tasks, folders, file records and server settings from the
 * calendar-data handler and turns their raw rows into full contracts. It also writes those
 * contracts back and hands out the community handler. Both handlers are built by the factory
 * delegates on first access and live as long as the manager. Reads fetch the main rows first, then
 * load child rows (shares, repeats, exceptions, calendar links) for all keys in one batch each and
 * join them in memory. Writes store the main row and then rebuild its child rows. Deletes remove
 * child rows and file links before the main row. Key lists are checked for emptiness before any
 * handler call that writes them into IN (...).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Collections;
using Cmn = Weldefen.CoolendarCommonApi.DataContracts;

// ReSharper disable CheckNamespace
namespace Weldefen.Coolendar2Api.Data
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// Facade over the community and Coolendar db handlers. The handlers are created on first use
	/// and disposed with the manager. Full contracts (Calendar, Schedule, Folder...) are assembled
	/// here from the raw rows of the Coolendar handler.
	/// </summary>
	public class DbManager : IDisposable
	{
		/// <summary>
		/// Factories called at most once each while a handler is cached; they decide how a handler
		/// connects.
		/// </summary>
		private readonly Func<ICommunityDbHandler> createCommunityDbHandler;
		private readonly Func<ICoolendarDbHandler> createCoolendarDbHandler;
		/// <summary>
		/// Stay null until the matching property is first read, and are set back to null by
		/// Dispose.
		/// </summary>
		private ICommunityDbHandler communityDbHandler;
		private ICoolendarDbHandler coolendarDbHandler;

		public DbManager( Func<ICommunityDbHandler> createCommunityDbHandler, Func<ICoolendarDbHandler> createCoolendarDbHandler )
		{
			this.createCommunityDbHandler = createCommunityDbHandler;
			this.createCoolendarDbHandler = createCoolendarDbHandler;
		}

		public ICommunityDbHandler Community
		{
			// The first read calls the factory and caches the result, and later reads reuse it. A
			// read after Dispose builds a fresh handler that this manager will dispose only if
			// Dispose is called again.
			get { return communityDbHandler ?? ( communityDbHandler = createCommunityDbHandler() ); }
		}

		public ICoolendarDbHandler Coolendar
		{
			get { return coolendarDbHandler ?? ( coolendarDbHandler = createCoolendarDbHandler() ); }
		}

		public void Dispose()
		{
			// Only handlers that were actually created are disposed. Clearing the fields
			// afterwards makes a second Dispose call do nothing.
			if( communityDbHandler != null )
				communityDbHandler.Dispose();
			if( coolendarDbHandler != null )
				coolendarDbHandler.Dispose();
			communityDbHandler = null;
			coolendarDbHandler = null;
		}

		/// <summary>
		/// The handlers write keys into IN (...), which must not be empty (DbHandler.ToInExpression).
		/// </summary>
		internal static IList<T> GetByKeys<T>( IList<int> keys, Func<IList<int>, IList<T>> get )
		{
			// Example: keys [] returns the shared empty array without calling get, so no query is
			// sent; keys [3, 8] passes both keys to get in one call.
			return keys.Any() ? get( keys ) : EmptyArray<T>.Value;
		}

		#region Community
		/// <summary>
		/// The groups the user stands in, with all their ancestors.
		/// </summary>
		public IList<Group> GetRelatedGroup( int userKey )
		{
			var groups = new Dictionary<int, Group>();
			// Starts from the distinct groups the user stands in. A user with no standing gives an
			// empty list, so the loop never runs and the result is empty.
			IList<int> keys = Community.GetUserStanding( new[] { userKey } ).Select( p => p.GroupKey ).Distinct().ToArray();
			while( keys.Any() )
			{
				// Indexing by group key means a group returned twice is stored once.
				foreach( Group group in Community.GetGroup( keys ) )
					groups[ group.Key ] = group;
				// Each round asks only for parents not yet collected. Example: standing in group
				// 5, whose parent is 2, whose parent is null: round one fetches 5, round two
				// fetches 2, round three has no keys left. A parent that is already collected is
				// not fetched again, so a chain that loops back ends.
				keys = groups.Values.Where( p => p.ParentKey != null && !groups.ContainsKey( p.ParentKey.Value ) ).Select( p => p.ParentKey.Value ).Distinct().ToArray();
			}
			return groups.Values.ToArray();
		}

		public User GetUser( int userKey )
		{
			return Community.GetUser( new[] { userKey } ).FirstOrDefault();
		}
		#endregion

		#region Calendar
		public IList<Calendar> GetCalendar( IList<int> calendarKeys )
		{
			return ToCalendar( GetByKeys( calendarKeys, Coolendar.GetCalendar ) );
		}

		public IList<Calendar> GetCalendar( CalendarFilter filter, CalendarSecurityFilter securityFilter, Cmn.Range range = null, Cmn.Sort<CalendarSortTarget> sort = null )
		{
			return ToCalendar( Coolendar.GetCalendar( filter, securityFilter, range, sort ) );
		}

		private IList<Calendar> ToCalendar( IList<RawCalendar> rawCalendars )
		{
			IList<int> keys = rawCalendars.Select( p => p.Key ).ToArray();
			// Stops before the two share queries so they never get an empty key list.
			if( !keys.Any() )
				return EmptyArray<Calendar>.Value;
			// Shares for all calendars are loaded in two queries and grouped by calendar key,
			// instead of one query per calendar.
			var sharedGroups = Coolendar.GetCalendarSharedGroup( keys ).ToLookup( p => p.CalendarKey );
			var sharedUsers = Coolendar.GetCalendarSharedUser( keys ).ToLookup( p => p.CalendarKey );
			return rawCalendars.Select( raw =>
			{
				var calendar = new Calendar();
				calendar.Import( raw );
				// Indexing a lookup with a key it lacks yields an empty sequence, so a calendar
				// without shares gets empty arrays, not null; calendars keep the order of
				// rawCalendars.
				calendar.SharedGroups = sharedGroups[ raw.Key ].Select( p => new CalendarSharedGroup { GroupKey = p.GroupKey, Authority = p.Authority } ).ToArray();
				calendar.SharedUsers = sharedUsers[ raw.Key ].Select( p => new CalendarSharedUser { UserKey = p.UserKey, Authority = p.Authority } ).ToArray();
				return calendar;
			} ).ToArray();
		}

		public int AddCalendar( Calendar calendar, DateTime createDate )
		{
			// The key returned by the insert is what the share rows are attached to.
			int key = Coolendar.AddCalendar( calendar.OwnerKey, calendar.Name, calendar.Description, calendar.DefaultIsImportant, calendar.DefaultColor, createDate );
			AddCalendarShares( key, calendar );
			return key;
		}

		public bool EditCalendar( Calendar calendar )
		{
			// When the handler reports the row was not edited, the shares are left exactly as they
			// were.
			if( !Coolendar.EditCalendar( calendar.Key, calendar.OwnerKey, calendar.Name, calendar.Description, calendar.DefaultIsImportant, calendar.DefaultColor ) )
				return false;
			// All existing shares are removed before the new list is added, so the stored shares
			// end up equal to calendar.SharedGroups and SharedUsers; adding without removing would
			// keep shares the caller dropped.
			Coolendar.DeleteCalendarSharedGroup( new[] { calendar.Key } );
			Coolendar.DeleteCalendarSharedUser( new[] { calendar.Key } );
			AddCalendarShares( calendar.Key, calendar );
			return true;
		}

		private void AddCalendarShares( int key, Calendar calendar )
		{
			foreach( CalendarSharedGroup sharedGroup in calendar.SharedGroups )
				Coolendar.AddCalendarSharedGroup( key, sharedGroup.GroupKey, sharedGroup.Authority );
			foreach( CalendarSharedUser sharedUser in calendar.SharedUsers )
				Coolendar.AddCalendarSharedUser( key, sharedUser.UserKey, sharedUser.Authority );
		}

		/// <summary>
		/// Removes the calendars with their settings, shares, schedule links and file links.
		/// </summary>
		public int DeleteCalendar( IList<int> calendarKeys )
		{
			// Empty input returns 0 at once, because every handler call below would write an empty
			// IN (...).
			if( !calendarKeys.Any() )
				return 0;
			// Dependent rows (user settings, shares, schedule links, file links) are removed
			// before the calendar rows they refer to.
			Coolendar.DeleteCalendarUserSetting( calendarKeys );
			Coolendar.DeleteCalendarSharedGroup( calendarKeys );
			Coolendar.DeleteCalendarSharedUser( calendarKeys );
			Coolendar.DeleteScheduleCalendarByCalendarKey( calendarKeys );
			DeleteTargetFileLink( FileLinkTargetType.Calendar, calendarKeys );
			// The returned count is what the handler reports for the calendar rows alone, not the
			// dependent rows.
			return Coolendar.DeleteCalendar( calendarKeys );
		}
		#endregion

		#region Schedule
		public IList<Schedule> GetSchedule( IList<int> scheduleKeys )
		{
			return ToSchedule( GetByKeys( scheduleKeys, Coolendar.GetSchedule ) );
		}

		public IList<Schedule> GetSchedule( ScheduleFilter filter, ScheduleSecurityFilter securityFilter, Cmn.Range range = null, Cmn.Sort<ScheduleSortTarget> sort = null )
		{
			return ToSchedule( Coolendar.GetSchedule( filter, securityFilter, range, sort ) );
		}

		private IList<Schedule> ToSchedule( IList<RawSchedule> rawSchedules )
		{
			IList<int> keys = rawSchedules.Select( p => p.Key ).ToArray();
			// Stops before the five child-row queries so none of them gets an empty key list.
			if( !keys.Any() )
				return EmptyArray<Schedule>.Value;
			// At most one repeat row is expected per schedule; ToDictionary throws
			// ArgumentException if two rows share a ScheduleKey.
			var repeats = Coolendar.GetScheduleRepeat( keys ).ToDictionary( p => p.ScheduleKey );
			// Only the exception positions are kept, grouped per schedule.
			var exceptions = Coolendar.GetScheduleRepeatException( keys ).ToLookup( p => p.ScheduleKey, p => p.Position );
			var calendars = Coolendar.GetScheduleCalendar( keys ).ToLookup( p => p.ScheduleKey, p => p.CalendarKey );
			var sharedGroups = Coolendar.GetScheduleSharedGroup( keys ).ToLookup( p => p.ScheduleKey, p => p.GroupKey );
			var sharedUsers = Coolendar.GetScheduleSharedUser( keys ).ToLookup( p => p.ScheduleKey, p => p.UserKey );
			return rawSchedules.Select( raw =>
			{
				var schedule = new Schedule();
				schedule.Import( raw );
				RawScheduleRepeat repeat;
				// A schedule without a repeat row gets Repeat null, and any exception rows for it
				// are then ignored. Exception positions are sorted ascending, so stored [5, 2]
				// comes back as [2, 5].
				schedule.Repeat = repeats.TryGetValue( raw.Key, out repeat ) ? new Cmn.Repeat
				{
					EndDate = repeat.EndDate,
					IntervalType = repeat.IntervalType,
					IntervalSubtype = repeat.IntervalSubtype,
					IntervalDayOfWeeks = repeat.IntervalDayOfWeeks,
					Interval = repeat.Interval,
					ExceptionPositions = exceptions[ raw.Key ].OrderBy( p => p ).ToArray(),
				} : null;
				// Lookups give empty arrays for schedules with no calendar links or shares.
				schedule.CalendarKeys = calendars[ raw.Key ].ToArray();
				schedule.SharedGroupKeys = sharedGroups[ raw.Key ].ToArray();
				schedule.SharedUserKeys = sharedUsers[ raw.Key ].ToArray();
				return schedule;
			} ).ToArray();
		}

		public int AddSchedule( Schedule schedule, DateTime createDate )
		{
			// The new key returned here is what every child row added next is attached to.
			int key = Coolendar.AddSchedule( schedule.LocalStartDate, schedule.LocalEndDate, schedule.Name, schedule.Description, schedule.OwnerKey, schedule.IsAllDay, schedule.IsAnniversary, schedule.IsHoliday, schedule.DefaultIsImportant, createDate );
			AddScheduleChildren( key, schedule );
			return key;
		}

		public bool EditSchedule( Schedule schedule )
		{
			if( !Coolendar.EditSchedule( schedule.Key, schedule.LocalStartDate, schedule.LocalEndDate, schedule.Name, schedule.Description, schedule.OwnerKey, schedule.IsAllDay, schedule.IsAnniversary, schedule.IsHoliday, schedule.DefaultIsImportant ) )
				return false;
			// Edit replaces every child row: repeat, exceptions, calendar links and shares are
			// deleted and then rebuilt from the contract.
			DeleteScheduleChildren( new[] { schedule.Key } );
			AddScheduleChildren( schedule.Key, schedule );
			return true;
		}

		private void AddScheduleChildren( int key, Schedule schedule )
		{
			Cmn.Repeat repeat = schedule.Repeat;
			if( repeat != null )
			{
				// The repeat row takes its start date from the schedule and its end from
				// LocalRepeatEndDate, not from repeat.EndDate.
				Coolendar.AddScheduleRepeat( key, schedule.LocalStartDate, schedule.LocalRepeatEndDate, repeat.IntervalType, repeat.IntervalSubtype, repeat.IntervalDayOfWeeks, repeat.Interval );
				// A null ExceptionPositions is treated as no exceptions. Exceptions are added only
				// after their repeat row exists.
				foreach( int position in repeat.ExceptionPositions ?? EmptyArray<int>.Value )
					Coolendar.AddScheduleRepeatException( key, position );
			}
			// CalendarKeys, SharedGroupKeys and SharedUserKeys are enumerated directly, so they
			// must be non-null here.
			foreach( int calendarKey in schedule.CalendarKeys )
				Coolendar.AddScheduleCalendar( key, calendarKey );
			foreach( int groupKey in schedule.SharedGroupKeys )
				Coolendar.AddScheduleSharedGroup( key, groupKey );
			foreach( int userKey in schedule.SharedUserKeys )
				Coolendar.AddScheduleSharedUser( key, userKey );
		}

		private void DeleteScheduleChildren( IList<int> scheduleKeys )
		{
			// Exceptions go before the repeat row they belong to.
			Coolendar.DeleteScheduleRepeatException( scheduleKeys );
			Coolendar.DeleteScheduleRepeat( scheduleKeys );
			Coolendar.DeleteScheduleCalendar( scheduleKeys );
			Coolendar.DeleteScheduleSharedGroup( scheduleKeys );
			Coolendar.DeleteScheduleSharedUser( scheduleKeys );
		}

		/// <summary>
		/// Removes the schedules with their repeats, exceptions, calendars, shares, settings and
		/// file links.
		/// </summary>
		public int DeleteSchedule( IList<int> scheduleKeys )
		{
			if( !scheduleKeys.Any() )
				return 0;
			// Repeat, exception, calendar-link and share rows go first, then per-user settings and
			// file links, and the schedule rows last.
			DeleteScheduleChildren( scheduleKeys );
			Coolendar.DeleteScheduleUserSetting( scheduleKeys );
			DeleteTargetFileLink( FileLinkTargetType.Schedule, scheduleKeys );
			return Coolendar.DeleteSchedule( scheduleKeys );
		}
		#endregion

		#region Task
		public IList<Task> GetTask( IList<int> taskKeys )
		{
			return ToTask( GetByKeys( taskKeys, Coolendar.GetTask ) );
		}

		public IList<Task> GetTask( TaskFilter filter, TaskSecurityFilter securityFilter, Cmn.Range range = null, Cmn.Sort<TaskSortTarget> sort = null )
		{
			return ToTask( Coolendar.GetTask( filter, securityFilter, range, sort ) );
		}

		private static IList<Task> ToTask( IList<RawTask> rawTasks )
		{
			// Tasks have no child rows, so no second query is made. An empty input simply yields
			// an empty array.
			return rawTasks.Select( raw =>
			{
				var task = new Task();
				task.Import( raw );
				return task;
			} ).ToArray();
		}

		public int AddTask( Task task, DateTime createDate )
		{
			return Coolendar.AddTask( task.OwnerKey, task.Content, task.IsCompleted, task.IsImportant, task.Color, task.LocalDueDate, createDate );
		}

		public bool EditTask( Task task )
		{
			return Coolendar.EditTask( task.Key, task.OwnerKey, task.Content, task.IsCompleted, task.IsImportant, task.Color, task.LocalDueDate );
		}

		public int DeleteTask( IList<int> taskKeys )
		{
			if( !taskKeys.Any() )
				return 0;
			// Only file links depend on a task, so they are the one thing removed before the task
			// rows.
			DeleteTargetFileLink( FileLinkTargetType.Task, taskKeys );
			return Coolendar.DeleteTask( taskKeys );
		}
		#endregion

		#region Folder
		public IList<Folder> GetFolder( IList<int> folderKeys )
		{
			return ToFolder( GetByKeys( folderKeys, Coolendar.GetFolder ) );
		}

		public IList<Folder> GetFolder( FolderFilter filter, FolderSecurityFilter securityFilter, Cmn.Range range = null, Cmn.Sort<FolderSortTarget> sort = null )
		{
			return ToFolder( Coolendar.GetFolder( filter, securityFilter, range, sort ) );
		}

		private IList<Folder> ToFolder( IList<RawFolder> rawFolders )
		{
			IList<int> keys = rawFolders.Select( p => p.Key ).ToArray();
			// Stops before the share queries so they never see an empty key list.
			if( !keys.Any() )
				return EmptyArray<Folder>.Value;
			var sharedGroups = Coolendar.GetFolderSharedGroup( keys ).ToLookup( p => p.FolderKey );
			var sharedUsers = Coolendar.GetFolderSharedUser( keys ).ToLookup( p => p.FolderKey );
			return rawFolders.Select( raw =>
			{
				var folder = new Folder();
				folder.Import( raw );
				// As with calendars, a folder without shares gets empty arrays through the lookup.
				folder.SharedGroups = sharedGroups[ raw.Key ].Select( p => new FolderSharedGroup { GroupKey = p.GroupKey, Authority = p.Authority } ).ToArray();
				folder.SharedUsers = sharedUsers[ raw.Key ].Select( p => new FolderSharedUser { UserKey = p.UserKey, Authority = p.Authority } ).ToArray();
				return folder;
			} ).ToArray();
		}

		public int AddFolder( Folder folder, DateTime createDate )
		{
			// The key returned by the insert is what the share rows are attached to.
			int key = Coolendar.AddFolder( folder.ParentKey, folder.OwnerKey, folder.Name, folder.Description, createDate );
			AddFolderShares( key, folder );
			return key;
		}

		public bool EditFolder( Folder folder )
		{
			if( !Coolendar.EditFolder( folder.Key, folder.ParentKey, folder.OwnerKey, folder.Name, folder.Description ) )
				return false;
			// Runs only after a successful row edit. Old shares are cleared and the contract's
			// list is added, so the stored shares match it exactly.
			Coolendar.DeleteFolderSharedGroup( new[] { folder.Key } );
			Coolendar.DeleteFolderSharedUser( new[] { folder.Key } );
			AddFolderShares( folder.Key, folder );
			return true;
		}

		private void AddFolderShares( int key, Folder folder )
		{
			foreach( FolderSharedGroup sharedGroup in folder.SharedGroups )
				Coolendar.AddFolderSharedGroup( key, sharedGroup.GroupKey, sharedGroup.Authority );
			foreach( FolderSharedUser sharedUser in folder.SharedUsers )
				Coolendar.AddFolderSharedUser( key, sharedUser.UserKey, sharedUser.Authority );
		}

		public int DeleteFolder( IList<int> folderKeys )
		{
			if( !folderKeys.Any() )
				return 0;
			// Shares and file links are removed before the folder rows that own them.
			Coolendar.DeleteFolderSharedGroup( folderKeys );
			Coolendar.DeleteFolderSharedUser( folderKeys );
			DeleteTargetFileLink( FileLinkTargetType.Folder, folderKeys );
			return Coolendar.DeleteFolder( folderKeys );
		}
		#endregion

		#region FileInfo, FileLink
		public FileInfo GetFileInfo( int fileInfoKey )
		{
			// Returns null when no row has that key.
			return Coolendar.GetFileInfo( new[] { fileInfoKey } ).FirstOrDefault();
		}

		public IList<FileInfo> GetFileInfo( IList<int> fileInfoKeys )
		{
			return GetByKeys( fileInfoKeys, Coolendar.GetFileInfo );
		}

		public void EditFileInfo( FileInfo fileInfo )
		{
			// The handler's result is not returned, so callers cannot tell whether a row was
			// changed.
			Coolendar.EditFileInfo( fileInfo.Key, fileInfo.OwnerKey, fileInfo.Name, fileInfo.Size, fileInfo.IsUploaded );
		}

		public void DeleteFileInfo( int fileInfoKey )
		{
			Coolendar.DeleteFileInfo( new[] { fileInfoKey } );
		}

		public IList<FileLink> GetFileLink( IList<int> fileInfoKeys )
		{
			return GetByKeys( fileInfoKeys, Coolendar.GetFileLink );
		}

		private void DeleteTargetFileLink( FileLinkTargetType targetType, IList<int> targetKeys )
		{
			// Builds a type array as long as the key array, and the handler pairs the two by
			// index. Example: Schedule with keys [7, 9] sends types [Schedule, Schedule] and keys
			// [7, 9]. Callers only pass non-empty key lists.
			Coolendar.DeleteFileLink( targetKeys.Select( p => targetType ).ToArray(), targetKeys );
		}
		#endregion

		#region ServerConfig
		public NameValue GetServerConfig( string name )
		{
			// Returns null when no config has that name.
			return Coolendar.GetServerConfig( new[] { name } ).FirstOrDefault();
		}

		/// <summary>
		/// Adds the config, or replaces the value of an existing one.
		/// </summary>
		public void AddServerConfig( NameValue nameValue )
		{
			// The edit is tried first; only when it reports no row changed is a new row added, so
			// each name is stored once.
			if( !Coolendar.EditServerConfig( nameValue.Name, nameValue.Value ) )
				Coolendar.AddServerConfig( nameValue.Name, nameValue.Value );
		}
		#endregion
	}
}
