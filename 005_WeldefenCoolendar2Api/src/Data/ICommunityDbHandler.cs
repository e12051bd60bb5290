using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;
using Cmn = Weldefen.CoolendarCommonApi.DataContracts;

// ReSharper disable CheckNamespace
namespace Weldefen.Coolendar2Api.Data
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// Data-store contract for the community (groups, ranks, users) the calendar server plugs into.
	/// </summary>
	public interface ICommunityDbHandler : IDbHandler
	{
		#region Group
		int GetGroupCount(GroupFilter filter);
		IList<Group> GetGroup(GroupFilter filter, Cmn.Range range = null, Cmn.Sort<GroupSortTarget> sort = null);
		IList<Group> GetGroup(IList<int> groupKeys);
		#endregion

		#region Rank
		int GetRankCount(RankFilter filter);
		IList<Rank> GetRank(RankFilter filter, Cmn.Range range = null, Cmn.Sort<RankSortTarget> sort = null);
		IList<Rank> GetRank(IList<int> rankKeys);
		#endregion

		#region User
		int GetUserCount(UserFilter filter);
		IList<User> GetUser(UserFilter filter, Cmn.Range range = null, Cmn.Sort<UserSortTarget> sort = null);
		IList<User> GetUser(IList<int> userKeys);
		/// <summary>
		/// Returns null when the user does not exist, the password is wrong or the user is not
		/// available.
		/// </summary>
		User GetUser(int userKey, string password);
		User GetUser(string userId, string password);
		int? GetUserKey(string userId);
		IList<RawUserStanding> GetUserStanding(IList<int> userKeys);
		#endregion

		#region Topic
		IList<Topic> GetRealTopic(RealTopicFilter filter);
		#endregion

		/// <summary>
		/// 0: plain passwords, 1: SHA-256 (Base64) hashed passwords.
		/// </summary>
		int GetCryptType();
	}
}
