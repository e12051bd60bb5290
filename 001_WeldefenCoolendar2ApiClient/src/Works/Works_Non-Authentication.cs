/*
 * Parameter holders for saving user settings and configuration objects, plus a sign-out request.
 * Each Set work derives from the non-generic CoreAuthenticationRequiredWork and takes a callback
 * of AsyncEndedEventArgs with no result type, so its completion carries no value. None of them
 * accepts forceRefresh. SignOutWork derives from CoreWork instead and holds nothing beyond the
 * callback and the background flag.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Takes a list of settings, while the single-object Set works below each take one
	/// configuration.
	/// </summary>
	internal class SetCalendarUserSettingWork : CoreAuthenticationRequiredWork
	{
		/// <summary>
		/// The data contract types are written fully qualified because this file imports only the
		/// common data contract namespace.
		/// </summary>
		public SetCalendarUserSettingWork(IList<Weldefen.Coolendar2Api.DataContracts.CalendarUserSetting> calendarUserSettings, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			CalendarUserSettings = calendarUserSettings;
		}

		public IList<Weldefen.Coolendar2Api.DataContracts.CalendarUserSetting> CalendarUserSettings { get; private set; }
	}

	internal class SetPublicScheduleConfigWork : CoreAuthenticationRequiredWork
	{
		public SetPublicScheduleConfigWork(Weldefen.Coolendar2Api.DataContracts.PublicScheduleConfig publicScheduleConfig, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			PublicScheduleConfig = publicScheduleConfig;
		}

		public Weldefen.Coolendar2Api.DataContracts.PublicScheduleConfig PublicScheduleConfig { get; private set; }
	}

	internal class SetRemindConfigWork : CoreAuthenticationRequiredWork
	{
		public SetRemindConfigWork(Weldefen.Coolendar2Api.DataContracts.RemindConfig remindConfig, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			RemindConfig = remindConfig;
		}

		public Weldefen.Coolendar2Api.DataContracts.RemindConfig RemindConfig { get; private set; }
	}

	internal class SetScheduleEditorConfigWork : CoreAuthenticationRequiredWork
	{
		public SetScheduleEditorConfigWork(Weldefen.Coolendar2Api.DataContracts.ScheduleEditorConfig scheduleEditorConfig, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			ScheduleEditorConfig = scheduleEditorConfig;
		}

		public Weldefen.Coolendar2Api.DataContracts.ScheduleEditorConfig ScheduleEditorConfig { get; private set; }
	}

	/// <summary>
	/// List counterpart for schedules, mirroring SetCalendarUserSettingWork.
	/// </summary>
	internal class SetScheduleUserSettingWork : CoreAuthenticationRequiredWork
	{
		public SetScheduleUserSettingWork(IList<Weldefen.Coolendar2Api.DataContracts.ScheduleUserSetting> scheduleUserSettings, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			ScheduleUserSettings = scheduleUserSettings;
		}

		public IList<Weldefen.Coolendar2Api.DataContracts.ScheduleUserSetting> ScheduleUserSettings { get; private set; }
	}


	internal class SetSyncConfigWork : CoreAuthenticationRequiredWork
	{
		public SetSyncConfigWork(Weldefen.Coolendar2Api.DataContracts.SyncConfig syncConfig, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			SyncConfig = syncConfig;
		}

		public Weldefen.Coolendar2Api.DataContracts.SyncConfig SyncConfig { get; private set; }
	}

	/// <summary>
	/// The only work here based on CoreWork rather than CoreAuthenticationRequiredWork, and it
	/// stores no request data.
	/// </summary>
	internal class SignOutWork : CoreWork
	{
		public SignOutWork(System.Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
		}

	}
}
