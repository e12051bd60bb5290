using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using Weldefen.CoolendarCommonApi;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;


namespace Weldefen.Coolendar2Api.Data
{
	public class CoolMessengerSqlCe4CommunityDbHandler: CoolMessengerSqlCeCommunityDbHandler
	{
		#region Constructors ///////////////////////////////////////////////////////
		public CoolMessengerSqlCe4CommunityDbHandler(string connectionString)
			: base(connectionString)
		{ }
		/// <summary>
		/// Uses the factory's default connection string, so the factory's setting must be in place
		/// before this constructor runs.
		/// </summary>
		public CoolMessengerSqlCe4CommunityDbHandler()
			: this(DefaultConnectionString)
		{ }
		#endregion

		#region Private Properties /////////////////////////////////////////////////
		private static string DefaultConnectionString
		{
			get
			{
				return CommunityDbHandlerFactory<CoolMessengerSqlCe4CommunityDbHandler>.
					DefaultCommunityDbConnectionString;
			}
		}
		#endregion

		#region Private Methods ////////////////////////////////////////////////////
		/// <summary>
		/// Each call opens against the same ConnectionString; SQL Server Compact 4 needs its own
		/// connection type here.
		/// </summary>
		override protected IDbConnection CreateConnection()
		{
			return new SqlCeConnection(ConnectionString);
		}
		#endregion

		#region Public Methods ////////////////////////////////////////////////////
		/// <summary>그룹 리스트를 읽는다.</summary>
		/// <param name="filter">검색조건. 그룹 리스트를 읽을 때 타당한 검색조건은 다음과 같다.
		/// IgnoreHavingInGroupRelation.
		/// </param>
		/// <param name="range">
		/// 읽어올 부분을 지정한다. null이면 전부를 읽는다.
		/// </param>
		/// <param name="sort">
		/// 정렬순서를 지정한다. null이면 알아서 정렬한다.
		/// </param>
		public override IList<Weldefen.Coolendar2Api.DataContracts.Group> GetGroup(GroupFilter filter,
			Range range = null, Sort<GroupSortTarget> sort = null)
		{
			// The SQL Server Compact 4 variants of these queries handle filtering, paging and
			// sorting.
			return GetGroupForSqlCe4(filter, range, sort);
		}

		/// <summary>조건에 맞는 순위 목록을 가져온다.</summary>
		/// <param name="filter">검색조건</param>
		/// <param name="range">검색범위</param>
		/// <param name="sort">정렬조건</param>
		public override IList<Weldefen.Coolendar2Api.DataContracts.Rank> GetRank(RankFilter filter,
			Range range = null, Sort<RankSortTarget> sort = null)
		{
			return GetRankForSqlCe4(filter, range, sort);
		}

		/// <summary>조건에 맞는 사용자 리스트를 검색한다.</summary>
		public override IList<Weldefen.Coolendar2Api.DataContracts.User> GetUser(UserFilter filter,
			Range range = null, Sort<UserSortTarget> sort = null)
		{
			return GetUserForSqlCe4(filter, range, sort);
		}
		public int GetCryptType()
		{
			IDbCommand cmd = CreateCommand();
			cmd.CommandText = @"
SELECT TABLE_NAME 
FROM INFORMATION_SCHEMA.TABLES 
WHERE TABLE_NAME = 'CD_Server'
";
			// Checking the schema first avoids querying a table that older databases lack, which
			// would throw instead of returning 0.
			using (var reader = cmd.ExecuteReader())
			{
				if (!reader.Read())
				{
					// 옛날버전에는 CD_Server가 없다. 암호를 비밀번호로 쓸 수 없다.
					return 0;
				}
			}

			cmd = CreateCommand();
			cmd.CommandText = @"
    SELECT CryptType
	    FROM CD_Server
";
			using (var reader = cmd.ExecuteReader())
			{
				// An existing CD_Server with no rows also reports 0; only the first row is read.
				if (!reader.Read())
				{
					return 0;
				}

				// A NULL CryptType is reported as 0, the same as an older database without
				// CD_Server.
				if (!reader.IsDBNull(0)) return reader.GetInt32(0);
				return 0;
			}
		}
		#endregion
	}
}
