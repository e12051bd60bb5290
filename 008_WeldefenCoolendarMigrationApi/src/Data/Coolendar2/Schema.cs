/*
 * Holds SQL Server DDL as static string arrays, one statement per element. There is a create array
 * and a matching DROP array for the CL2 schema at versions 2.0.0 and 2.0.1, in two variants. The
 * Elledor arrays add KM_ tables, which map each UNIQUEIDENTIFIER to an INT IDENTITY key, and put a
 * ServerKey on calendars, schedules, folders and files. The SqlServerNCe arrays leave both out.
 * Every create array first makes CL2_Metadatas and writes its Version and IsElledor rows. It then
 * creates tables so that each referenced table and unique index already exists, so its elements
 * only succeed when run in array order.
 */
using System;

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    /// <summary>
    /// 쿨린더2.0 스키마 정의 클래스
    /// 
    /// 경고: 주석에는 ';'(SQL 구문 마침 문자)를 사용할 수 없다.
    /// </summary>
    internal class Schema
    {
        /// <summary>
        /// Drops the 22 tables of Elledor2p0p0CreateSchema, one DROP per element, including the
        /// four KM_ mapping tables. It lists the same tables as the create array, and the two must
        /// change together. Dropping CL2_Metadatas also removes the Version and IsElledor rows, so
        /// after this runs a database no longer records which schema it held.
        /// </summary>
        public static string[] Elledor2p0p0DeleteSchema = new string[]
        {
            // 쿨린더 2.0 스키마 삭제
            "DROP TABLE CL2_Metadatas",

            "DROP TABLE KM_ServerKeys",
            "DROP TABLE KM_GroupKeys",
            "DROP TABLE KM_RankKeys",
            "DROP TABLE KM_UserKeys",

            "DROP TABLE CL2_Calendars_Identity",
            "DROP TABLE CL2_Calendars",
            "DROP TABLE CL2_CalendarUserSettings",
            "DROP TABLE CL2_CalendarSharedGroups",
            "DROP TABLE CL2_CalendarSharedUsers",

            "DROP TABLE CL2_Schedules_Identity",
            "DROP TABLE CL2_Schedules",
            "DROP TABLE CL2_ScheduleRepeats",
            "DROP TABLE CL2_ScheduleRepeatExceptions",
            "DROP TABLE CL2_ScheduleUserSettings",
            "DROP TABLE CL2_ScheduleCalendars",
            "DROP TABLE CL2_ScheduleSharedGroups",
            "DROP TABLE CL2_ScheduleSharedUsers",

            "DROP TABLE CL2_Tasks_Identity",
            "DROP TABLE CL2_Tasks",

            "DROP TABLE CL2_ServerConfigs",
            "DROP TABLE CL2_ServerUserConfigs",
        };

        /// <summary>
        /// Builds schema 2.0.0 with KM_ key mapping. Each entity has an _Identity table whose
        /// IDENTITY column hands out keys, so a CalendarKey, ScheduleKey or TaskKey must be
        /// inserted there before the main row can reference it. The main tables have composite
        /// primary keys, such as (ServerKey, OwnerKey, CalendarKey). The unique index on the single
        /// key column after each one is what lets later tables declare REFERENCES on that column.
        /// Moving a child table above that index, or above the KM_ tables it references, makes its
        /// CREATE TABLE fail.
        /// </summary>
        public static string[] Elledor2p0p0CreateSchema = new string[]
        {
            // 쿨린더 2.0 스키마 정의

            @"
    /*
	    메타데이터 테이블
    */

    -- 메타데이터 테이블
    CREATE TABLE CL2_Metadatas
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    --
	    Value				NVARCHAR(100) NOT NULL,		-- 값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"
    -- 스키마 버전 초기화
    -- 데이터를 저장할 수 있는 능력에 대한 버전이며
    -- 새로운 기능이 추가되거나 삭제된 경우 버전을 올린다.
    -- 호환되는 큰 수정인 경우는 마이너 버전을 올리고, 작은 수정인 경우는 빌드 버전을 올린다.
    -- 리비전은 사용하지 않는다.
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'Version', N'2.0.0');
",

            @"
    -- 쿨웨어인지 여부. 이 값이 없거나 Y 가 아니면 쿨웨어가 아님
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'IsElledor', N'Y');
",

            @"
 
    /*
	    키 매핑 테이블
	    기존 GUID를 4바이트 INT로 매핑한 값을 저장한다.
    */

    -- K_ServerID 맵핑 테이블
    CREATE TABLE KM_ServerKeys
    (
	    ServerKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_ServerID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_ServerKeys_K_ServerID
	    ON KM_ServerKeys(K_ServerID);
",

            @"

    -- K_GroupID 맵핑 테이블
    CREATE TABLE KM_GroupKeys
    (
	    GroupKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_GroupID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_GroupKeys_K_GroupID
	    ON KM_GroupKeys(K_GroupID);
",

            @"
	
    -- K_RankID 맵핑 테이블
    CREATE TABLE KM_RankKeys
    (
	    RankKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_RankID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_RankKeys_K_RankID
	    ON KM_RankKeys(K_RankID);
",

            @"
	
    -- K_MemberID 맵핑 테이블
    CREATE TABLE KM_UserKeys
    (
	    UserKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_MemberID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_UserKeys_K_MemberID
	    ON KM_UserKeys(K_MemberID);
	
",

            @"

    /*
	    달력 테이블
    */

    -- 달력 유일키용 테이블
    CREATE TABLE CL2_Calendars_Identity
    (
	    CalendarKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 달력 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 달력 테이블
    CREATE TABLE CL2_Calendars
    (
	    ServerKey			INT NOT NULL				-- 서버 키
						    REFERENCES KM_ServerKeys(ServerKey),
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars_Identity(CalendarKey),
	    OwnerKey			INT NOT NULL				-- 소유 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    DefaultColor		NCHAR(8) NOT NULL,			-- 기본 달력 색
													    -- 달력 사용자 설정이 없을 경우 이 값을 사용
													    -- AARRGGBB 형식 16진수
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(ServerKey, OwnerKey, CalendarKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Calendars_CalendarKey
	    ON CL2_Calendars(CalendarKey);
",

            @"

    -- 사용자별 달력 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Calendars 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_CalendarUserSettings
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 달력 색
													    -- AARRGGBB 형식 16진수
	    IsInUse				BIT NOT NULL
						    DEFAULT(1),					-- 사용 여부
	    --
	    PRIMARY KEY(UserKey, CalendarKey)
    );
",

            @"

    -- 달력을 공유하는 그룹 테이블
    CREATE TABLE CL2_CalendarSharedGroups
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    GroupKey			INT NOT NULL				-- 그룹 키
						    REFERENCES KM_GroupKeys(GroupKey),
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, GroupKey)
    );
",

            @"

    -- 달력을 공유하는 사용자 테이블
    CREATE TABLE CL2_CalendarSharedUsers
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, UserKey)
    );
",

            @"

    /*
	    일정 테이블
    */

    -- 일정 유일키용 테이블
    CREATE TABLE CL2_Schedules_Identity
    (
	    ScheduleKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 일정 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 일정 테이블
    CREATE TABLE CL2_Schedules
    (
	    ServerKey			INT NOT NULL				-- 서버 키
						    REFERENCES KM_ServerKeys(ServerKey),
	    IsShort				BIT NOT NULL,				-- 짧은 일정인지 여부
													    -- EndDate - StartDate <= 10일일 경우 짧은 일정으로
													    -- 지정한다.
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- EndDate 값은 일정에 포함되지 않는다.
													    -- (StartDate >= 일정 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정키
						    REFERENCES CL2_Schedules_Identity(ScheduleKey),
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    OwnerKey			INT NOT NULL				-- 소유자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    IsAllDay			BIT NOT NULL
						    DEFAULT(0),					-- 하루 종일인지 여부
	    IsAnniversary		BIT NOT NULL
						    DEFAULT(0),					-- 기념일인지 여부
													    -- IsAllDay가 true가 아닌 경우 무시된다.
	    IsHoliday			BIT NOT NULL
						    DEFAULT(0),					-- 휴일인지 여부
													    -- IsAllDay, IsAnniversary가 true가 아닌 경우 무시된다.
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(ServerKey, IsShort, StartDate, EndDate, ScheduleKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Schedules_ScheduleKey
	    ON CL2_Schedules(ScheduleKey);
",

            @"

    -- 일정의 반복 정보 테이블
    CREATE TABLE CL2_ScheduleRepeats
    (
	    ServerKey			INT NOT NULL				-- 서버 키
						    REFERENCES KM_ServerKeys(ServerKey),
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- CL2_Schedules의 StartDate와 같음
	    IsInfinite			BIT NOT NULL,				-- 무한 반복인지 여부
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- 무한 반복일 경우 무시되고 값은 StartDate와 같음
													    -- EndDate 값은 포함되지 않는다.
													    -- (StartDate >= 일정 반복 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    --
	    IntervalType		NCHAR(1) NOT NULL,			-- 'D': 일
													    -- 'W': 주
													    -- 'M': 월
													    -- 'Y': 연
	    IntervalSubtype		NCHAR(1) NULL,				-- 주기가 월, 연이 아닌 경우에는 NULL
													    -- 주기가 월인 경우
                                                        -- '0': 달 기준 StartDate의 날짜
													    -- '1': 달 기준 StartDate가 나타내는 번째 요일
													    -- '2': 달 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- '3': 달 기준 마지막 날
													    -- 주기가 연인 경우
													    -- 'A': 연 기준 StartDate의 날짜
													    -- 'B': 연 기준 StartDate가 포함된 달에 StartDate가 나타내는 번째 요일
													    -- 'C': 연 기준 StartDate가 포함된 달 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'D': 연 기준 StartDate가 포함된 달의 마지막 날
													    -- 'E': 연 기준 StartDate가 나타내는 번째 요일
													    -- 'F': 연 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'G': 연 기준 마지막 날
	    IntervalDayOfWeeks	NCHAR(7) NULL,				-- 주기가 주인 경우 반복할 요일
													    -- 일월화수목금토 순서대로 설정된 값은 1, 설정되지 않은 값은 0으로 설정된다.
													    -- 주기가 주가 아닌 경우에는 NULL 로 설정된다.
	    Interval			INT NOT NULL,				-- 몇일, 몇주, 몇달, 몇년
	    --
	    PRIMARY KEY(ServerKey, StartDate, IsInfinite, EndDate, ScheduleKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_ScheduleRepeats_ScheduleKey
	    ON CL2_ScheduleRepeats(ScheduleKey);
",

            @"
	
    -- 일정의 반복 예외 테이블
    CREATE TABLE CL2_ScheduleRepeatExceptions
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    Position			INT NOT NULL,				-- 예외 위치
													    -- 0부터 시작하는 인덱스로 0은 첫번째 일정임
	    --
	    PRIMARY KEY(ScheduleKey, Position)
    );
",

            @"

    -- 사용자별 일정 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Schedules 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_ScheduleUserSettings
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 일정 색
													    -- AARRGGBB 형식 16진수
	    --
	    PRIMARY KEY(UserKey, ScheduleKey)
    );
",

            @"

    -- 일정이 속한 달력 테이블
    CREATE TABLE CL2_ScheduleCalendars
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    --
	    PRIMARY KEY(ScheduleKey, CalendarKey)
    );
",

            @"

    -- 일정을 공유하는 그룹 테이블
    CREATE TABLE CL2_ScheduleSharedGroups
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    GroupKey			INT NOT NULL				-- 그룹 키
						    REFERENCES KM_GroupKeys(GroupKey),
	    --
	    PRIMARY KEY(ScheduleKey, GroupKey)
    );
",

            @"

    -- 일정을 공유하는 사용자 테이블
    CREATE TABLE CL2_ScheduleSharedUsers
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    PRIMARY KEY(ScheduleKey, UserKey)
    );
",

            @"


    /*
	    할일 테이블
    */

    -- 할일 유일키용 테이블
    CREATE TABLE CL2_Tasks_Identity
    (
	    TaskKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 할일 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 할일 테이블
    CREATE TABLE CL2_Tasks
    (
	    OwnerKey			INT NOT NULL				-- 소유 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    TaskKey				INT NOT NULL				-- 할일 키
						    REFERENCES CL2_Tasks_Identity(TaskKey),
	    --
	    Content				NVARCHAR(100) NOT NULL,		-- 내용
	    IsCompleted			BIT NOT NULL
						    DEFAULT(0),					-- 완료 여부
	    IsImportant			BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 할일 색
													    -- AARRGGBB 형식 16진수
	    --
	    DueDate				DATETIME,					-- 마감일
													    -- 시간은 0으로 설정된다.
													    -- DueDate 값은 할일 일정에 포함되지 않는다.
													    -- (할일 일정 < DueDate)
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(OwnerKey, TaskKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Tasks_TaskKey
	    ON CL2_Tasks(TaskKey);
",

            @"
	

    /*
	    서버 설정 테이블
    */

    -- 서버 설정 테이블
    CREATE TABLE CL2_ServerConfigs
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"


    /*
	    서버 사용자 설정 테이블
    */

    -- 사용자별 서버 설정 테이블
    CREATE TABLE CL2_ServerUserConfigs
    (
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(UserKey, Name)
    );
",

        };

        /// <summary>
        /// Drops the tables of Elledor2p0p1CreateSchema, one DROP per element, 34 statements in
        /// all. Indexes go with their tables, so none are listed. This list must name every table
        /// the matching create array makes. A table added there without a DROP here survives, and
        /// the next run of the create array then fails on its CREATE TABLE because the name is
        /// already taken. DROP TABLE fails when the table is not there. Running this array against
        /// a 2.0.0 database therefore hits the folder and file tables that 2.0.0 never created.
        /// </summary>
        public static string[] Elledor2p0p1DeleteSchema = new string[]
        {
            // 쿨린더 2.0 스키마 삭제
            "DROP TABLE CL2_Metadatas",

            "DROP TABLE KM_ServerKeys",
            "DROP TABLE KM_GroupKeys",
            "DROP TABLE KM_RankKeys",
            "DROP TABLE KM_UserKeys",

            "DROP TABLE CL2_Calendars_Identity",
            "DROP TABLE CL2_Calendars",
            "DROP TABLE CL2_CalendarUserSettings",
            "DROP TABLE CL2_CalendarSharedGroups",
            "DROP TABLE CL2_CalendarSharedUsers",

            "DROP TABLE CL2_Schedules_Identity",
            "DROP TABLE CL2_Schedules",
            "DROP TABLE CL2_ScheduleRepeats",
            "DROP TABLE CL2_ScheduleRepeatExceptions",
            "DROP TABLE CL2_ScheduleUserSettings",
            "DROP TABLE CL2_ScheduleCalendars",
            "DROP TABLE CL2_ScheduleSharedGroups",
            "DROP TABLE CL2_ScheduleSharedUsers",

            "DROP TABLE CL2_Tasks_Identity",
            "DROP TABLE CL2_Tasks",

            "DROP TABLE CL2_Folders_Identity",
            "DROP TABLE CL2_Folders",
            "DROP TABLE CL2_FolderParentKeysExceptRootFolder",
            "DROP TABLE CL2_FolderSharedGroups",
            "DROP TABLE CL2_FolderSharedUsers",

            "DROP TABLE CL2_FileInfos_Identity",
            "DROP TABLE CL2_FileInfos",
            "DROP TABLE CL2_FileLinks",
            "DROP TABLE CL2_FileLinkCalendarTargetedFiles",
            "DROP TABLE CL2_FileLinkScheduleTargetedFiles",
            "DROP TABLE CL2_FileLinkTaskTargetedFiles",
            "DROP TABLE CL2_FileLinkFolderTargetedFiles",

            "DROP TABLE CL2_ServerConfigs",
            "DROP TABLE CL2_ServerUserConfigs",
        };

        /// <summary>
        /// Repeats the 2.0.0 Elledor statements with Version '2.0.1' and adds folder and file
        /// tables after CL2_Tasks, because file links reference calendars, schedules, tasks and
        /// folders. CL2_Folders.ParentKey has no foreign key, so a root can store -1.
        /// CL2_FolderParentKeysExceptRootFolder checks the rest: one row per FolderKey, and both
        /// columns must name an existing folder. CL2_FileLinks holds TargetType and TargetKey
        /// unchecked. For example, linking file 7 to task 3 writes ('T_', 3, 7) there and (3, 7) in
        /// CL2_FileLinkTaskTargetedFiles, which fails unless task 3 and file 7 exist.
        /// </summary>
        public static string[] Elledor2p0p1CreateSchema = new string[]
        {
            // 쿨린더 2.0 스키마 정의

            @"
    /*
	    메타데이터 테이블
    */

    -- 메타데이터 테이블
    CREATE TABLE CL2_Metadatas
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    --
	    Value				NVARCHAR(100) NOT NULL,		-- 값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"
    -- 스키마 버전 초기화
    -- 데이터를 저장할 수 있는 능력에 대한 버전이며
    -- 새로운 기능이 추가되거나 삭제된 경우 버전을 올린다.
    -- 호환되는 큰 수정인 경우는 마이너 버전을 올리고, 작은 수정인 경우는 빌드 버전을 올린다.
    -- 리비전은 사용하지 않는다.
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'Version', N'2.0.1');
",

            @"
    -- 쿨웨어인지 여부. 이 값이 없거나 Y 가 아니면 쿨웨어가 아님
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'IsElledor', N'Y');
",

            @"
 
    /*
	    키 매핑 테이블
	    기존 GUID를 4바이트 INT로 매핑한 값을 저장한다.
    */

    -- K_ServerID 맵핑 테이블
    CREATE TABLE KM_ServerKeys
    (
	    ServerKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_ServerID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_ServerKeys_K_ServerID
	    ON KM_ServerKeys(K_ServerID);
",

            @"

    -- K_GroupID 맵핑 테이블
    CREATE TABLE KM_GroupKeys
    (
	    GroupKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_GroupID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_GroupKeys_K_GroupID
	    ON KM_GroupKeys(K_GroupID);
",

            @"
	
    -- K_RankID 맵핑 테이블
    CREATE TABLE KM_RankKeys
    (
	    RankKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_RankID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_RankKeys_K_RankID
	    ON KM_RankKeys(K_RankID);
",

            @"
	
    -- K_MemberID 맵핑 테이블
    CREATE TABLE KM_UserKeys
    (
	    UserKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,
	    K_MemberID			UNIQUEIDENTIFIER NOT NULL
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_KM_UserKeys_K_MemberID
	    ON KM_UserKeys(K_MemberID);
	
",

            @"

    /*
	    달력 테이블
    */

    -- 달력 유일키용 테이블
    CREATE TABLE CL2_Calendars_Identity
    (
	    CalendarKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 달력 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 달력 테이블
    CREATE TABLE CL2_Calendars
    (
	    ServerKey			INT NOT NULL				-- 서버 키
						    REFERENCES KM_ServerKeys(ServerKey),
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars_Identity(CalendarKey),
	    OwnerKey			INT NOT NULL				-- 소유 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    DefaultColor		NCHAR(8) NOT NULL,			-- 기본 달력 색
													    -- 달력 사용자 설정이 없을 경우 이 값을 사용
													    -- AARRGGBB 형식 16진수
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(ServerKey, OwnerKey, CalendarKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Calendars_CalendarKey
	    ON CL2_Calendars(CalendarKey);
",

            @"

    -- 사용자별 달력 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Calendars 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_CalendarUserSettings
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 달력 색
													    -- AARRGGBB 형식 16진수
	    IsInUse				BIT NOT NULL
						    DEFAULT(1),					-- 사용 여부
	    --
	    PRIMARY KEY(UserKey, CalendarKey)
    );
",

            @"

    -- 달력을 공유하는 그룹 테이블
    CREATE TABLE CL2_CalendarSharedGroups
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    GroupKey			INT NOT NULL				-- 그룹 키
						    REFERENCES KM_GroupKeys(GroupKey),
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, GroupKey)
    );
",

            @"

    -- 달력을 공유하는 사용자 테이블
    CREATE TABLE CL2_CalendarSharedUsers
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, UserKey)
    );
",

            @"

    /*
	    일정 테이블
    */

    -- 일정 유일키용 테이블
    CREATE TABLE CL2_Schedules_Identity
    (
	    ScheduleKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 일정 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 일정 테이블
    CREATE TABLE CL2_Schedules
    (
	    ServerKey			INT NOT NULL				-- 서버 키
						    REFERENCES KM_ServerKeys(ServerKey),
	    IsShort				BIT NOT NULL,				-- 짧은 일정인지 여부
													    -- EndDate - StartDate <= 10일일 경우 짧은 일정으로
													    -- 지정한다.
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- EndDate 값은 일정에 포함되지 않는다.
													    -- (StartDate >= 일정 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정키
						    REFERENCES CL2_Schedules_Identity(ScheduleKey),
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    OwnerKey			INT NOT NULL				-- 소유자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    IsAllDay			BIT NOT NULL
						    DEFAULT(0),					-- 하루 종일인지 여부
	    IsAnniversary		BIT NOT NULL
						    DEFAULT(0),					-- 기념일인지 여부
													    -- IsAllDay가 true가 아닌 경우 무시된다.
	    IsHoliday			BIT NOT NULL
						    DEFAULT(0),					-- 휴일인지 여부
													    -- IsAllDay, IsAnniversary가 true가 아닌 경우 무시된다.
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(ServerKey, IsShort, StartDate, EndDate, ScheduleKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Schedules_ScheduleKey
	    ON CL2_Schedules(ScheduleKey);
",

            @"

    -- 일정의 반복 정보 테이블
    CREATE TABLE CL2_ScheduleRepeats
    (
	    ServerKey			INT NOT NULL				-- 서버 키
						    REFERENCES KM_ServerKeys(ServerKey),
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- CL2_Schedules의 StartDate와 같음
	    IsInfinite			BIT NOT NULL,				-- 무한 반복인지 여부
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- 무한 반복일 경우 무시되고 값은 StartDate와 같음
													    -- EndDate 값은 포함되지 않는다.
													    -- (StartDate >= 일정 반복 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    --
	    IntervalType		NCHAR(1) NOT NULL,			-- 'D': 일
													    -- 'W': 주
													    -- 'M': 월
													    -- 'Y': 연
	    IntervalSubtype		NCHAR(1) NULL,				-- 주기가 월, 연이 아닌 경우에는 NULL
													    -- 주기가 월인 경우
                                                        -- '0': 달 기준 StartDate의 날짜
													    -- '1': 달 기준 StartDate가 나타내는 번째 요일
													    -- '2': 달 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- '3': 달 기준 마지막 날
													    -- 주기가 연인 경우
													    -- 'A': 연 기준 StartDate의 날짜
													    -- 'B': 연 기준 StartDate가 포함된 달에 StartDate가 나타내는 번째 요일
													    -- 'C': 연 기준 StartDate가 포함된 달 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'D': 연 기준 StartDate가 포함된 달의 마지막 날
													    -- 'E': 연 기준 StartDate가 나타내는 번째 요일
													    -- 'F': 연 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'G': 연 기준 마지막 날
	    IntervalDayOfWeeks	NCHAR(7) NULL,				-- 주기가 주인 경우 반복할 요일
													    -- 일월화수목금토 순서대로 설정된 값은 1, 설정되지 않은 값은 0으로 설정된다.
													    -- 주기가 주가 아닌 경우에는 NULL 로 설정된다.
	    Interval			INT NOT NULL,				-- 몇일, 몇주, 몇달, 몇년
	    --
	    PRIMARY KEY(ServerKey, StartDate, IsInfinite, EndDate, ScheduleKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_ScheduleRepeats_ScheduleKey
	    ON CL2_ScheduleRepeats(ScheduleKey);
",

            @"
	
    -- 일정의 반복 예외 테이블
    CREATE TABLE CL2_ScheduleRepeatExceptions
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    Position			INT NOT NULL,				-- 예외 위치
													    -- 0부터 시작하는 인덱스로 0은 첫번째 일정임
	    --
	    PRIMARY KEY(ScheduleKey, Position)
    );
",

            @"

    -- 사용자별 일정 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Schedules 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_ScheduleUserSettings
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 일정 색
													    -- AARRGGBB 형식 16진수
	    --
	    PRIMARY KEY(UserKey, ScheduleKey)
    );
",

            @"

    -- 일정이 속한 달력 테이블
    CREATE TABLE CL2_ScheduleCalendars
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    --
	    PRIMARY KEY(ScheduleKey, CalendarKey)
    );
",

            @"

    -- 일정을 공유하는 그룹 테이블
    CREATE TABLE CL2_ScheduleSharedGroups
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    GroupKey			INT NOT NULL				-- 그룹 키
						    REFERENCES KM_GroupKeys(GroupKey),
	    --
	    PRIMARY KEY(ScheduleKey, GroupKey)
    );
",

            @"

    -- 일정을 공유하는 사용자 테이블
    CREATE TABLE CL2_ScheduleSharedUsers
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    PRIMARY KEY(ScheduleKey, UserKey)
    );
",

            @"


    /*
	    할일 테이블
    */

    -- 할일 유일키용 테이블
    CREATE TABLE CL2_Tasks_Identity
    (
	    TaskKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 할일 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 할일 테이블
    CREATE TABLE CL2_Tasks
    (
	    OwnerKey			INT NOT NULL				-- 소유 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    TaskKey				INT NOT NULL				-- 할일 키
						    REFERENCES CL2_Tasks_Identity(TaskKey),
	    --
	    Content				NVARCHAR(100) NOT NULL,		-- 내용
	    IsCompleted			BIT NOT NULL
						    DEFAULT(0),					-- 완료 여부
	    IsImportant			BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 할일 색
													    -- AARRGGBB 형식 16진수
	    --
	    DueDate				DATETIME,					-- 마감일
													    -- 시간은 0으로 설정된다.
													    -- DueDate 값은 할일 일정에 포함되지 않는다.
													    -- (할일 일정 < DueDate)
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(OwnerKey, TaskKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Tasks_TaskKey
	    ON CL2_Tasks(TaskKey);
",

            @"
    /*
	    폴더 테이블
    */

    -- 폴더 유일키용 테이블
    CREATE TABLE CL2_Folders_Identity
    (
	    FolderKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 폴더 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 폴더 테이블
    CREATE TABLE CL2_Folders
    (
	    ServerKey			INT NOT NULL				-- 서버 키
						    REFERENCES KM_ServerKeys(ServerKey),
	    ParentKey			INT NOT NULL,				-- 부모 폴더 키
													    -- 루트 폴더일 경우 -1
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders_Identity(FolderKey),
	    --
	    OwnerKey			INT NOT NULL				-- 소유 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    Name				NVARCHAR(255) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(ServerKey, ParentKey, FolderKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Folders_FolderKey
	    ON CL2_Folders(FolderKey);
",

            @"
    -- 루트 폴더를 제외한 폴더의 부모키/폴더키를 저장하는 테이블
    -- 무결성 유지를 위해 사용한다.
    CREATE TABLE CL2_FolderParentKeysExceptRootFolder
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    ParentKey			INT NOT NULL				-- 부모 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    --
	    PRIMARY KEY(FolderKey)
    );
",

            @"
    -- 폴더를 공유하는 그룹 테이블
    CREATE TABLE CL2_FolderSharedGroups
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    GroupKey			INT NOT NULL				-- 그룹 키
						    REFERENCES KM_GroupKeys(GroupKey),
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(FolderKey, GroupKey)
    );
",

            @"
    -- 폴더를 공유하는 사용자 테이블
    CREATE TABLE CL2_FolderSharedUsers
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(FolderKey, UserKey)
    );
",

            @"
    /*
	    파일 정보 관련
    */
	
    -- 파일 정보 유일키용 테이블
    CREATE TABLE CL2_FileInfos_Identity
    (
	    FileInfoKey		INT IDENTITY NOT NULL
					    PRIMARY KEY,				-- 파일 정보 키
	    Dummy			BIT NULL
    );
",

            @"
    -- 파일 정보 테이블
    CREATE TABLE CL2_FileInfos
    (
	    ServerKey		INT NOT NULL				-- 서버 키
					    REFERENCES KM_ServerKeys(ServerKey),
	    FileInfoKey		INT NOT NULL				-- 파일 정보 키
					    REFERENCES CL2_FileInfos_Identity(FileInfoKey),
	    OwnerKey		INT NOT NULL				-- 소유 사용자 키
					    REFERENCES KM_UserKeys(UserKey),
	    --
	    Name			NVARCHAR(255) NOT NULL,		-- 파일 이름
	    Size			BIGINT NOT NULL,			-- 파일 크기
	    IsUploaded		BIT NOT NULL,				-- 파일이 업로드 되었는지 여부
	    --
	    CreateDate		DATETIME NOT NULL
					    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(ServerKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileInfos_FileInfoKey
	    ON CL2_FileInfos(FileInfoKey);
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Files_ServerKeyOwnerKeyFileInfoKey
	    ON CL2_FileInfos(ServerKey, OwnerKey, FileInfoKey);
",

            @"
    /*
	    파일 링크 관련
    */

    -- 파일 링크 테이블
    CREATE TABLE CL2_FileLinks
    (
	    TargetType			NCHAR(2) NOT NULL,			-- 대상
													    -- 'C_': 달력
													    -- 'S_': 일정
													    -- 'T_': 할일
													    -- 'F_': 폴더
	    TargetKey			INT NOT NULL,				-- 파일과 연결된 항목 키
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    OwnerKey			INT NOT NULL				-- 소유 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(TargetType, TargetKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinks_FileInfoKeyTargetTypeTargetKey
	    ON CL2_FileLinks(FileInfoKey, TargetType, TargetKey);
",

            @"
    -- 달력이 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkCalendarTargetedFiles
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(CalendarKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkCalendarTargetedFiles_FileInfoKeyCalendarKey
	    ON CL2_FileLinkCalendarTargetedFiles(FileInfoKey, CalendarKey);
",

            @"
    -- 일정이 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkScheduleTargetedFiles
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(ScheduleKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkScheduleTargetedFiles_FileInfoKeyScheduleKey
	    ON CL2_FileLinkScheduleTargetedFiles(FileInfoKey, ScheduleKey);
",

            @"
    -- 할일이 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkTaskTargetedFiles
    (
	    TaskKey				INT NOT NULL				-- 할일 키
						    REFERENCES CL2_Tasks(TaskKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(TaskKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkTaskTargetedFiles_FileInfoKeyTaskKey
	    ON CL2_FileLinkTaskTargetedFiles(FileInfoKey, TaskKey);
",

            @"
    -- 폴더가 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkFolderTargetedFiles
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(FolderKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkFolderTargetedFiles_FileInfoKeyFolderKey
	    ON CL2_FileLinkFolderTargetedFiles(FileInfoKey, FolderKey);
",

            @"
	

    /*
	    서버 설정 테이블
    */

    -- 서버 설정 테이블
    CREATE TABLE CL2_ServerConfigs
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"


    /*
	    서버 사용자 설정 테이블
    */

    -- 사용자별 서버 설정 테이블
    CREATE TABLE CL2_ServerUserConfigs
    (
	    UserKey				INT NOT NULL				-- 사용자 키
						    REFERENCES KM_UserKeys(UserKey),
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(UserKey, Name)
    );
",

        };

        // SQL Server NCe

        public static string[] SqlServerNCe2p0p1DeleteSchema = new string[]
        {
            // 쿨린더 2.0 스키마 삭제
            "DROP TABLE CL2_Metadatas",

            "DROP TABLE CL2_Calendars_Identity",
            "DROP TABLE CL2_Calendars",
            "DROP TABLE CL2_CalendarUserSettings",
            "DROP TABLE CL2_CalendarSharedGroups",
            "DROP TABLE CL2_CalendarSharedUsers",

            "DROP TABLE CL2_Schedules_Identity",
            "DROP TABLE CL2_Schedules",
            "DROP TABLE CL2_ScheduleRepeats",
            "DROP TABLE CL2_ScheduleRepeatExceptions",
            "DROP TABLE CL2_ScheduleUserSettings",
            "DROP TABLE CL2_ScheduleCalendars",
            "DROP TABLE CL2_ScheduleSharedGroups",
            "DROP TABLE CL2_ScheduleSharedUsers",

            "DROP TABLE CL2_Tasks_Identity",
            "DROP TABLE CL2_Tasks",

            "DROP TABLE CL2_Folders_Identity",
            "DROP TABLE CL2_Folders",
            "DROP TABLE CL2_FolderParentKeysExceptRootFolder",
            "DROP TABLE CL2_FolderSharedGroups",
            "DROP TABLE CL2_FolderSharedUsers",

            "DROP TABLE CL2_FileInfos_Identity",
            "DROP TABLE CL2_FileInfos",
            "DROP TABLE CL2_FileLinks",
            "DROP TABLE CL2_FileLinkCalendarTargetedFiles",
            "DROP TABLE CL2_FileLinkScheduleTargetedFiles",
            "DROP TABLE CL2_FileLinkTaskTargetedFiles",
            "DROP TABLE CL2_FileLinkFolderTargetedFiles",

            "DROP TABLE CL2_ServerConfigs",
            "DROP TABLE CL2_ServerUserConfigs",
        };

        /// <summary>
        /// Builds schema 2.0.1 without KM_ tables or any ServerKey column, and stores IsElledor as
        /// 'N'. OwnerKey, UserKey and GroupKey are plain INT with no REFERENCES, so any integer is
        /// accepted. Primary keys shrink to match, for example (OwnerKey, CalendarKey) on
        /// CL2_Calendars and (IsShort, StartDate, EndDate, ScheduleKey) on CL2_Schedules.
        /// CL2_FileInfos is keyed by FileInfoKey alone, so the link tables can reference it without
        /// an extra unique index. The unique index on CL2_ScheduleRepeats(ScheduleKey) allows at
        /// most one repeat row per schedule.
        /// </summary>
        public static string[] SqlServerNCe2p0p1CreateSchema = new string[]
        {
            // 쿨린더 2.0 스키마 정의

            @"
    /*
	    메타데이터 테이블
    */

    -- 메타데이터 테이블
    CREATE TABLE CL2_Metadatas
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    --
	    Value				NVARCHAR(100) NOT NULL,		-- 값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"
    -- 스키마 버전 초기화
    -- 데이터를 저장할 수 있는 능력에 대한 버전이며
    -- 새로운 기능이 추가되거나 삭제된 경우 버전을 올린다.
    -- 호환되는 큰 수정인 경우는 마이너 버전을 올리고, 작은 수정인 경우는 빌드 버전을 올린다.
    -- 리비전은 사용하지 않는다.
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'Version', N'2.0.1');
",

            @"

    -- 쿨웨어인지 여부. 이 값이 없거나 Y 가 아니면 쿨웨어가 아님
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'IsElledor', N'N');
",

            @"


    /*
	    달력 테이블
    */

    -- 달력 유일키용 테이블
    CREATE TABLE CL2_Calendars_Identity
    (
	    CalendarKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 달력 키
	    Dummy				BIT NULL
    );
",

            @"

    -- 달력 테이블
    CREATE TABLE CL2_Calendars
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars_Identity(CalendarKey),
	    OwnerKey			INT NOT NULL,				-- 소유 사용자 키
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    DefaultColor		NCHAR(8) NOT NULL,			-- 기본 달력 색
													    -- 달력 사용자 설정이 없을 경우 이 값을 사용
													    -- AARRGGBB 형식 16진수
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(OwnerKey, CalendarKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Calendars_CalendarKey
	    ON CL2_Calendars(CalendarKey);
",

            @"


    -- 사용자별 달력 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Calendars 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_CalendarUserSettings
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 달력 색
													    -- AARRGGBB 형식 16진수
	    IsInUse				BIT NOT NULL
						    DEFAULT(1),					-- 사용 여부
	    --
	    PRIMARY KEY(UserKey, CalendarKey)
    );
",

            @"


    -- 달력을 공유하는 그룹 테이블
    CREATE TABLE CL2_CalendarSharedGroups
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    GroupKey			INT NOT NULL,				-- 그룹 키
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, GroupKey)
    );
",

            @"


    -- 달력을 공유하는 사용자 테이블
    CREATE TABLE CL2_CalendarSharedUsers
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, UserKey)
    );
",

            @"


    /*
	    일정 테이블
    */

    -- 일정 유일키용 테이블
    CREATE TABLE CL2_Schedules_Identity
    (
	    ScheduleKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 일정 키
	    Dummy				BIT NULL
    );
",

            @"

    -- 일정 테이블
    CREATE TABLE CL2_Schedules
    (
	    IsShort				BIT NOT NULL,				-- 짧은 일정인지 여부
													    -- EndDate - StartDate <= 10일일 경우 짧은 일정으로
													    -- 지정한다.
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- EndDate 값은 일정에 포함되지 않는다.
													    -- (StartDate >= 일정 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정키
						    REFERENCES CL2_Schedules_Identity(ScheduleKey),
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    OwnerKey			INT NOT NULL,				-- 소유자 키
	    --
	    IsAllDay			BIT NOT NULL
						    DEFAULT(0),					-- 하루 종일인지 여부
	    IsAnniversary		BIT NOT NULL
						    DEFAULT(0),					-- 기념일인지 여부
													    -- IsAllDay가 true가 아닌 경우 무시된다.
	    IsHoliday			BIT NOT NULL
						    DEFAULT(0),					-- 휴일인지 여부
													    -- IsAllDay, IsAnniversary가 true가 아닌 경우 무시된다.
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(IsShort, StartDate, EndDate, ScheduleKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Schedules_ScheduleKey
	    ON CL2_Schedules(ScheduleKey);
",

            @"


    -- 일정의 반복 정보 테이블
    CREATE TABLE CL2_ScheduleRepeats
    (
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- CL2_Schedules의 StartDate와 같음
	    IsInfinite			BIT NOT NULL,				-- 무한 반복인지 여부
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- 무한 반복일 경우 무시되고 값은 StartDate와 같음
													    -- EndDate 값은 포함되지 않는다.
													    -- (StartDate >= 일정 반복 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    --
	    IntervalType		NCHAR(1) NOT NULL,			-- 'D': 일
													    -- 'W': 주
													    -- 'M': 월
													    -- 'Y': 연
	    IntervalSubtype		NCHAR(1) NULL,				-- 주기가 월, 연이 아닌 경우에는 NULL
													    -- 주기가 월인 경우
                                                        -- '0': 달 기준 StartDate의 날짜
													    -- '1': 달 기준 StartDate가 나타내는 번째 요일
													    -- '2': 달 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- '3': 달 기준 마지막 날
													    -- 주기가 연인 경우
													    -- 'A': 연 기준 StartDate의 날짜
													    -- 'B': 연 기준 StartDate가 포함된 달에 StartDate가 나타내는 번째 요일
													    -- 'C': 연 기준 StartDate가 포함된 달 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'D': 연 기준 StartDate가 포함된 달의 마지막 날
													    -- 'E': 연 기준 StartDate가 나타내는 번째 요일
													    -- 'F': 연 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'G': 연 기준 마지막 날
	    IntervalDayOfWeeks	NCHAR(7) NULL,				-- 주기가 주인 경우 반복할 요일
													    -- 일월화수목금토 순서대로 설정된 값은 1, 설정되지 않은 값은 0으로 설정된다.
													    -- 주기가 주가 아닌 경우에는 NULL 로 설정된다.
	    Interval			INT NOT NULL,				-- 몇일, 몇주, 몇달, 몇년
	    --
	    PRIMARY KEY(StartDate, IsInfinite, EndDate, ScheduleKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_ScheduleRepeats_ScheduleKey
	    ON CL2_ScheduleRepeats(ScheduleKey);
",

            @"

	
    -- 일정의 반복 예외 테이블
    CREATE TABLE CL2_ScheduleRepeatExceptions
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    Position			INT NOT NULL,				-- 예외 위치
													    -- 0부터 시작하는 인덱스로 0은 첫번째 일정임
	    --
	    PRIMARY KEY(ScheduleKey, Position)
    );
",

            @"


    -- 사용자별 일정 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Schedules 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_ScheduleUserSettings
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 일정 색
													    -- AARRGGBB 형식 16진수
	    --
	    PRIMARY KEY(UserKey, ScheduleKey)
    );
",

            @"


    -- 일정이 속한 달력 테이블
    CREATE TABLE CL2_ScheduleCalendars
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    --
	    PRIMARY KEY(ScheduleKey, CalendarKey)
    );
",

            @"


    -- 일정을 공유하는 그룹 테이블
    CREATE TABLE CL2_ScheduleSharedGroups
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    GroupKey			INT NOT NULL,				-- 그룹 키
	    --
	    PRIMARY KEY(ScheduleKey, GroupKey)
    );
",

            @"


    -- 일정을 공유하는 사용자 테이블
    CREATE TABLE CL2_ScheduleSharedUsers
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    PRIMARY KEY(ScheduleKey, UserKey)
    );
",

            @"



    /*
	    할일 테이블
    */

    -- 할일 유일키용 테이블
    CREATE TABLE CL2_Tasks_Identity
    (
	    TaskKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 할일 키
	    Dummy				BIT NULL
    );
",

            @"

    -- 할일 테이블
    CREATE TABLE CL2_Tasks
    (
	    OwnerKey			INT NOT NULL,				-- 소유 사용자 키
	    TaskKey				INT NOT NULL				-- 할일 키
						    REFERENCES CL2_Tasks_Identity(TaskKey),
	    --
	    Content				NVARCHAR(100) NOT NULL,		-- 내용
	    IsCompleted			BIT NOT NULL
						    DEFAULT(0),					-- 완료 여부
	    IsImportant			BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 할일 색
													    -- AARRGGBB 형식 16진수
	    --
	    DueDate				DATETIME,					-- 마감일
													    -- 시간은 0으로 설정된다.
													    -- DueDate 값은 할일 일정에 포함되지 않는다.
													    -- (할일 일정 < DueDate)
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(OwnerKey, TaskKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Tasks_TaskKey
	    ON CL2_Tasks(TaskKey);
",

            @"
    /*
	    폴더 테이블
    */

    -- 폴더 유일키용 테이블
    CREATE TABLE CL2_Folders_Identity
    (
	    FolderKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 폴더 키
	    Dummy				BIT NULL
    );
",

            @"
    -- 폴더 테이블
    CREATE TABLE CL2_Folders
    (
	    ParentKey			INT NOT NULL,				-- 부모 폴더 키
													    -- 루트 폴더일 경우 -1
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders_Identity(FolderKey),
	    --
	    OwnerKey			INT NOT NULL,				-- 소유 사용자 키
	    --
	    Name				NVARCHAR(255) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(ParentKey, FolderKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Folders_FolderKey
	    ON CL2_Folders(FolderKey);
",

            @"
    -- 루트 폴더를 제외한 폴더의 부모키/폴더키를 저장하는 테이블
    -- 무결성 유지를 위해 사용한다.
    CREATE TABLE CL2_FolderParentKeysExceptRootFolder
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    ParentKey			INT NOT NULL				-- 부모 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    --
	    PRIMARY KEY(FolderKey)
    );
",

            @"
    -- 폴더를 공유하는 그룹 테이블
    CREATE TABLE CL2_FolderSharedGroups
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    GroupKey			INT NOT NULL,				-- 그룹 키
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(FolderKey, GroupKey)
    );
",

            @"
    -- 폴더를 공유하는 사용자 테이블
    CREATE TABLE CL2_FolderSharedUsers
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(FolderKey, UserKey)
    );
",

            @"
    /*
	    파일 정보 관련
    */
	
    -- 파일 정보 유일키용 테이블
    CREATE TABLE CL2_FileInfos_Identity
    (
	    FileInfoKey		INT IDENTITY NOT NULL
					    PRIMARY KEY,				-- 파일 정보 키
	    Dummy			BIT NULL
    );
",

            @"
    -- 파일 정보 테이블
    CREATE TABLE CL2_FileInfos
    (
	    FileInfoKey		INT NOT NULL				-- 파일 정보 키
					    REFERENCES CL2_FileInfos_Identity(FileInfoKey),
	    OwnerKey		INT NOT NULL,				-- 소유 사용자 키
	    --
	    Name			NVARCHAR(255) NOT NULL,		-- 파일 이름
	    Size			BIGINT NOT NULL,			-- 파일 크기
	    IsUploaded		BIT NOT NULL,				-- 파일이 업로드 되었는지 여부
	    --
	    CreateDate		DATETIME NOT NULL
					    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileInfos_OwnerKeyFileInfoKey
	    ON CL2_FileInfos(OwnerKey, FileInfoKey);
",

            @"
    /*
	    파일 링크 관련
    */
	
    -- 파일 링크 테이블
    CREATE TABLE CL2_FileLinks
    (
	    TargetType			NCHAR(2) NOT NULL,			-- 대상
													    -- 'C_': 달력
													    -- 'S_': 일정
													    -- 'T_': 할일
													    -- 'F_': 폴더
	    TargetKey			INT NOT NULL,				-- 파일과 연결된 항목 키
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    OwnerKey			INT NOT NULL,				-- 소유 사용자 키
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(TargetType, TargetKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinks_FileInfoKeyTargetTypeTargetKey
	    ON CL2_FileLinks(FileInfoKey, TargetType, TargetKey);
",

            @"
    -- 달력이 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkCalendarTargetedFiles
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(CalendarKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkCalendarTargetedFiles_FileInfoKeyCalendarKey
	    ON CL2_FileLinkCalendarTargetedFiles(FileInfoKey, CalendarKey);
",

            @"
    -- 일정이 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkScheduleTargetedFiles
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(ScheduleKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkScheduleTargetedFiles_FileInfoKeyScheduleKey
	    ON CL2_FileLinkScheduleTargetedFiles(FileInfoKey, ScheduleKey);
",

            @"
    -- 할일이 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkTaskTargetedFiles
    (
	    TaskKey				INT NOT NULL				-- 할일 키
						    REFERENCES CL2_Tasks(TaskKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(TaskKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkTaskTargetedFiles_FileInfoKeyTaskKey
	    ON CL2_FileLinkTaskTargetedFiles(FileInfoKey, TaskKey);
",

            @"
    -- 폴더가 링크 대상인 파일 정보
    -- 무결성 유지를 위해 사용한다.
    -- CL2_FileLinks 입력 시 추가로 입력한다.
    CREATE TABLE CL2_FileLinkFolderTargetedFiles
    (
	    FolderKey			INT NOT NULL				-- 폴더 키
						    REFERENCES CL2_Folders(FolderKey),
	    FileInfoKey			INT NOT NULL				-- 파일 정보 키
						    REFERENCES CL2_FileInfos(FileInfoKey),
	    --
	    PRIMARY KEY(FolderKey, FileInfoKey)
    );
",

            @"
    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_FileLinkFolderTargetedFiles_FileInfoKeyFolderKey
	    ON CL2_FileLinkFolderTargetedFiles(FileInfoKey, FolderKey);
",

            @"


	
    /*
	    서버 설정 테이블
    */

    -- 서버 설정 테이블
    CREATE TABLE CL2_ServerConfigs
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"


	
    /*
	    서버 사용자 설정 테이블
    */

    -- 사용자별 서버 설정 테이블
    CREATE TABLE CL2_ServerUserConfigs
    (
	    UserKey				INT NOT NULL,				-- 사용자 키
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(UserKey, Name)
    );
",

        };

        /// <summary>
        /// Drops the 18 tables that SqlServerNCe2p0p0CreateSchema makes, one DROP per element. It
        /// has no KM_ entries because that schema never creates them, and no index entries because
        /// each index goes with its table. It equals SqlServerNCe2p0p1DeleteSchema without the five
        /// folder and seven file tables, 30 less 12. A table added to the create array needs its
        /// DROP here too, or a later run of the create array on the same database fails on the
        /// existing name. Dropping CL2_Metadatas removes the Version '2.0.0' row with it.
        /// </summary>
        public static string[] SqlServerNCe2p0p0DeleteSchema = new string[]
        {
            // 쿨린더 2.0 스키마 삭제
            "DROP TABLE CL2_Metadatas",

            "DROP TABLE CL2_Calendars_Identity",
            "DROP TABLE CL2_Calendars",
            "DROP TABLE CL2_CalendarUserSettings",
            "DROP TABLE CL2_CalendarSharedGroups",
            "DROP TABLE CL2_CalendarSharedUsers",

            "DROP TABLE CL2_Schedules_Identity",
            "DROP TABLE CL2_Schedules",
            "DROP TABLE CL2_ScheduleRepeats",
            "DROP TABLE CL2_ScheduleRepeatExceptions",
            "DROP TABLE CL2_ScheduleUserSettings",
            "DROP TABLE CL2_ScheduleCalendars",
            "DROP TABLE CL2_ScheduleSharedGroups",
            "DROP TABLE CL2_ScheduleSharedUsers",

            "DROP TABLE CL2_Tasks_Identity",
            "DROP TABLE CL2_Tasks",

            "DROP TABLE CL2_ServerConfigs",
            "DROP TABLE CL2_ServerUserConfigs",
        };

        /// <summary>
        /// Standalone edition of schema 2.0.0. It matches SqlServerNCe2p0p1CreateSchema without the
        /// folder and file tables, and stores Version '2.0.0' and IsElledor 'N'. User, owner and
        /// group keys are plain INT columns with no foreign key, so nothing here ties them to a
        /// user list. CL2_ScheduleCalendars references both CL2_Schedules(ScheduleKey) and
        /// CL2_Calendars(CalendarKey). It must therefore come after both tables and after
        /// IX_CL2_Schedules_ScheduleKey and IX_CL2_Calendars_CalendarKey, because those key columns
        /// are unique only through those indexes. CL2_ServerConfigs is keyed by Name alone, so each
        /// setting exists once. CL2_ServerUserConfigs is keyed by (UserKey, Name), so each user
        /// holds one value per setting. Value is NTEXT and may be NULL. DEFAULT(GetDate()) fills
        /// CreateDate with the database clock at insert time whenever the insert leaves the column
        /// out.
        /// </summary>
        public static string[] SqlServerNCe2p0p0CreateSchema = new string[]
        {
            // 쿨린더 2.0 스키마 정의

            @"
    /*
	    메타데이터 테이블
    */

    -- 메타데이터 테이블
    CREATE TABLE CL2_Metadatas
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    --
	    Value				NVARCHAR(100) NOT NULL,		-- 값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"
    -- 스키마 버전 초기화
    -- 데이터를 저장할 수 있는 능력에 대한 버전이며
    -- 새로운 기능이 추가되거나 삭제된 경우 버전을 올린다.
    -- 호환되는 큰 수정인 경우는 마이너 버전을 올리고, 작은 수정인 경우는 빌드 버전을 올린다.
    -- 리비전은 사용하지 않는다.
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'Version', N'2.0.0');
",

            @"

    -- 쿨웨어인지 여부. 이 값이 없거나 Y 가 아니면 쿨웨어가 아님
    INSERT INTO CL2_Metadatas(Name, Value) VALUES(N'IsElledor', N'N');
",

            @"


    /*
	    달력 테이블
    */

    -- 달력 유일키용 테이블
    CREATE TABLE CL2_Calendars_Identity
    (
	    CalendarKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 달력 키
	    Dummy				BIT NULL
    );
",

            @"

    -- 달력 테이블
    CREATE TABLE CL2_Calendars
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars_Identity(CalendarKey),
	    OwnerKey			INT NOT NULL,				-- 소유 사용자 키
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    DefaultColor		NCHAR(8) NOT NULL,			-- 기본 달력 색
													    -- 달력 사용자 설정이 없을 경우 이 값을 사용
													    -- AARRGGBB 형식 16진수
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(OwnerKey, CalendarKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Calendars_CalendarKey
	    ON CL2_Calendars(CalendarKey);
",

            @"


    -- 사용자별 달력 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Calendars 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_CalendarUserSettings
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 달력 색
													    -- AARRGGBB 형식 16진수
	    IsInUse				BIT NOT NULL
						    DEFAULT(1),					-- 사용 여부
	    --
	    PRIMARY KEY(UserKey, CalendarKey)
    );
",

            @"


    -- 달력을 공유하는 그룹 테이블
    CREATE TABLE CL2_CalendarSharedGroups
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    GroupKey			INT NOT NULL,				-- 그룹 키
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, GroupKey)
    );
",

            @"


    -- 달력을 공유하는 사용자 테이블
    CREATE TABLE CL2_CalendarSharedUsers
    (
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    Authority			NCHAR(1) NOT NULL
						    DEFAULT('R'),				-- 권한
													    -- 읽기: R  읽기/쓰기: W
	    --
	    PRIMARY KEY(CalendarKey, UserKey)
    );
",

            @"


    /*
	    일정 테이블
    */

    -- 일정 유일키용 테이블
    CREATE TABLE CL2_Schedules_Identity
    (
	    ScheduleKey			INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 일정 키
	    Dummy				BIT NULL
    );
",

            @"

    -- 일정 테이블
    CREATE TABLE CL2_Schedules
    (
	    IsShort				BIT NOT NULL,				-- 짧은 일정인지 여부
													    -- EndDate - StartDate <= 10일일 경우 짧은 일정으로
													    -- 지정한다.
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- EndDate 값은 일정에 포함되지 않는다.
													    -- (StartDate >= 일정 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정키
						    REFERENCES CL2_Schedules_Identity(ScheduleKey),
	    --
	    Name				NVARCHAR(100) NOT NULL,		-- 이름
	    Description			NVARCHAR(1000) NULL,		-- 설명
	    --
	    OwnerKey			INT NOT NULL,				-- 소유자 키
	    --
	    IsAllDay			BIT NOT NULL
						    DEFAULT(0),					-- 하루 종일인지 여부
	    IsAnniversary		BIT NOT NULL
						    DEFAULT(0),					-- 기념일인지 여부
													    -- IsAllDay가 true가 아닌 경우 무시된다.
	    IsHoliday			BIT NOT NULL
						    DEFAULT(0),					-- 휴일인지 여부
													    -- IsAllDay, IsAnniversary가 true가 아닌 경우 무시된다.
	    DefaultIsImportant	BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부 기본값
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(IsShort, StartDate, EndDate, ScheduleKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Schedules_ScheduleKey
	    ON CL2_Schedules(ScheduleKey);
",

            @"


    -- 일정의 반복 정보 테이블
    CREATE TABLE CL2_ScheduleRepeats
    (
	    StartDate			DATETIME NOT NULL,			-- 시작일
													    -- CL2_Schedules의 StartDate와 같음
	    IsInfinite			BIT NOT NULL,				-- 무한 반복인지 여부
	    EndDate				DATETIME NOT NULL,			-- 종료일
													    -- 무한 반복일 경우 무시되고 값은 StartDate와 같음
													    -- EndDate 값은 포함되지 않는다.
													    -- (StartDate >= 일정 반복 < EndDate)
													    -- IsAllDay가 true인 경우 시간은 0으로 설정된다.
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    --
	    IntervalType		NCHAR(1) NOT NULL,			-- 'D': 일
													    -- 'W': 주
													    -- 'M': 월
													    -- 'Y': 연
	    IntervalSubtype		NCHAR(1) NULL,				-- 주기가 월, 연이 아닌 경우에는 NULL
													    -- 주기가 월인 경우
                                                        -- '0': 달 기준 StartDate의 날짜
													    -- '1': 달 기준 StartDate가 나타내는 번째 요일
													    -- '2': 달 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- '3': 달 기준 마지막 날
													    -- 주기가 연인 경우
													    -- 'A': 연 기준 StartDate의 날짜
													    -- 'B': 연 기준 StartDate가 포함된 달에 StartDate가 나타내는 번째 요일
													    -- 'C': 연 기준 StartDate가 포함된 달 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'D': 연 기준 StartDate가 포함된 달의 마지막 날
													    -- 'E': 연 기준 StartDate가 나타내는 번째 요일
													    -- 'F': 연 기준 뒤에서부터 StartDate가 나타내는 번째 요일
													    -- 'G': 연 기준 마지막 날
	    IntervalDayOfWeeks	NCHAR(7) NULL,				-- 주기가 주인 경우 반복할 요일
													    -- 일월화수목금토 순서대로 설정된 값은 1, 설정되지 않은 값은 0으로 설정된다.
													    -- 주기가 주가 아닌 경우에는 NULL 로 설정된다.
	    Interval			INT NOT NULL,				-- 몇일, 몇주, 몇달, 몇년
	    --
	    PRIMARY KEY(StartDate, IsInfinite, EndDate, ScheduleKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_ScheduleRepeats_ScheduleKey
	    ON CL2_ScheduleRepeats(ScheduleKey);
",

            @"

	
    -- 일정의 반복 예외 테이블
    CREATE TABLE CL2_ScheduleRepeatExceptions
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    Position			INT NOT NULL,				-- 예외 위치
													    -- 0부터 시작하는 인덱스로 0은 첫번째 일정임
	    --
	    PRIMARY KEY(ScheduleKey, Position)
    );
",

            @"


    -- 사용자별 일정 설정 테이블
    -- 사용자 별로 여기에 설정된 값은 CL2_Schedules 에 설정된 값을 overriding 한다.
    CREATE TABLE CL2_ScheduleUserSettings
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    IsImportant			BIT NULL,					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 일정 색
													    -- AARRGGBB 형식 16진수
	    --
	    PRIMARY KEY(UserKey, ScheduleKey)
    );
",

            @"


    -- 일정이 속한 달력 테이블
    CREATE TABLE CL2_ScheduleCalendars
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    CalendarKey			INT NOT NULL				-- 달력 키
						    REFERENCES CL2_Calendars(CalendarKey),
	    --
	    PRIMARY KEY(ScheduleKey, CalendarKey)
    );
",

            @"


    -- 일정을 공유하는 그룹 테이블
    CREATE TABLE CL2_ScheduleSharedGroups
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    GroupKey			INT NOT NULL,				-- 그룹 키
	    --
	    PRIMARY KEY(ScheduleKey, GroupKey)
    );
",

            @"


    -- 일정을 공유하는 사용자 테이블
    CREATE TABLE CL2_ScheduleSharedUsers
    (
	    ScheduleKey			INT NOT NULL				-- 일정 키
						    REFERENCES CL2_Schedules(ScheduleKey),
	    UserKey				INT NOT NULL,				-- 사용자 키
	    --
	    PRIMARY KEY(ScheduleKey, UserKey)
    );
",

            @"



    /*
	    할일 테이블
    */

    -- 할일 유일키용 테이블
    CREATE TABLE CL2_Tasks_Identity
    (
	    TaskKey				INT IDENTITY NOT NULL
						    PRIMARY KEY,				-- 할일 키
	    Dummy				BIT NULL
    );
",

            @"

    -- 할일 테이블
    CREATE TABLE CL2_Tasks
    (
	    OwnerKey			INT NOT NULL,				-- 소유 사용자 키
	    TaskKey				INT NOT NULL				-- 할일 키
						    REFERENCES CL2_Tasks_Identity(TaskKey),
	    --
	    Content				NVARCHAR(100) NOT NULL,		-- 내용
	    IsCompleted			BIT NOT NULL
						    DEFAULT(0),					-- 완료 여부
	    IsImportant			BIT NOT NULL
						    DEFAULT(0),					-- 중요 여부
	    Color				NCHAR(8) NULL,				-- 할일 색
													    -- AARRGGBB 형식 16진수
	    --
	    DueDate				DATETIME,					-- 마감일
													    -- 시간은 0으로 설정된다.
													    -- DueDate 값은 할일 일정에 포함되지 않는다.
													    -- (할일 일정 < DueDate)
	    --
	    CreateDate			DATETIME NOT NULL
						    DEFAULT(GetDate()),			-- 생성일
	    --
	    PRIMARY KEY(OwnerKey, TaskKey)
    );
",

            @"

    CREATE UNIQUE NONCLUSTERED INDEX IX_CL2_Tasks_TaskKey
	    ON CL2_Tasks(TaskKey);
",

            @"


	
    /*
	    서버 설정 테이블
    */

    -- 서버 설정 테이블
    CREATE TABLE CL2_ServerConfigs
    (
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(Name)
    );
",

            @"


	
    /*
	    서버 사용자 설정 테이블
    */

    -- 사용자별 서버 설정 테이블
    CREATE TABLE CL2_ServerUserConfigs
    (
	    UserKey				INT NOT NULL,				-- 사용자 키
	    Name				NVARCHAR(100) NOT NULL,		-- 설정이름
	    --
	    Value				NTEXT NULL,					-- 설정값
	    --
	    PRIMARY KEY(UserKey, Name)
    );
",

        };
    }
}
