/*
 * Reads the groups, ranks, users, standings and birthdays that ServerFixture writes into the
 * community database, through a Core channel signed in as Alice or Bob. The expected values come
 * straight from those fixture rows: Company with children Sales and Dev, ranks Manager and Staff,
 * Bob in Dev as Staff, and Alice's birthday on 15 June.
 */
using System;
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;

namespace Server.Tests
{
    /// <summary>Groups, ranks, users and standings from the community database; birthday topics.</summary>
    [Collection("Server")]
    public class CommunityTests
    {
        [Fact]
        public void Groups_ByParentAndByKey_WithTheirPathFromTheRoot()
        {
            var core = F.SignedIn("alice");
            // The order of the answer is not checked, so names are sorted before comparing.
            Assert.Equal(new[] { "Dev", "Sales" }, core.GetGroup(new GroupFilter { ParentKey = F.Company }).Select(p => p.Name).OrderBy(p => p));
            Assert.Equal(2, core.GetGroupCount(new GroupFilter { ParentKey = F.Company }));
            // 99 matches no group, yet a path entry is still returned for it, with no groups;
            // paths run from the root down to the requested group.
            var path = core.GetGroupPath(new[] { F.Sales, 99 });
            Assert.Equal(new[] { F.Company, F.Sales }, path[0].Groups.Select(p => p.Key));
            Assert.Empty(path[1].Groups);
        }

        [Fact]
        public void Ranks_AreFlatPathsOfOneRank()
        {
            var core = F.SignedIn("alice");
            Assert.Equal(2, core.GetRankCount(new RankFilter()));
            Assert.Equal("Staff", core.GetRankByKey(new[] { F.Staff }).Single().Name);
            Assert.Equal(new[] { F.Staff }, core.GetRankPath(new[] { F.Staff }).Single().Ranks.Select(p => p.Key));
        }

        [Fact]
        public void Users_BySearchAndByKey_AndTheirStandings()
        {
            var core = F.SignedIn("alice");
            // The search words are matched against user ids and names, and exactly one user, bob,
            // comes back.
            Assert.Equal("bob", core.GetUser(new UserFilter { SearchWords = "Bob", SearchTargets = UserSearchTargets.Id | UserSearchTargets.Name }).Single().Id);
            var admin = core.GetUserByKey(new[] { F.Admin }).Single();
            Assert.True(admin.IsAdmin);
            var standing = core.GetUserStanding(new[] { F.Alice, F.Bob }).Single(p => p.UserKey == F.Bob).Standings.Single();
            Assert.Equal(F.Dev, standing.GroupKey);
            Assert.Equal(F.Staff, standing.RankKey);
        }

        [Fact]
        public void RealTopic_GivesTheBirthdaysInTheWindow()
        {
            var core = F.SignedIn("bob");
            var year = DateTime.Today.Year;
            // The window is June of the current year, so Alice's 15 June birthday falls inside it
            // whatever her birth year; the July window below gives no topic.
            var topics = core.GetRealTopic(new RealTopicFilter { Types = TopicTypes.Birthday, StartDate = new DateTimeOffset(new DateTime(year, 6, 1)), EndDate = new DateTimeOffset(new DateTime(year, 7, 1)) });
            var topic = topics.Single();
            Assert.Equal(TopicType.Birthday, topic.Type);
            Assert.Contains(F.Alice, topic.UserKeys);
            Assert.Equal(new DateTime(year, 6, 15), topic.ExpandedPeriods.Single().StartDate.Value.Date);
            Assert.Empty(core.GetRealTopic(new RealTopicFilter { Types = TopicTypes.Birthday, StartDate = new DateTimeOffset(new DateTime(year, 7, 1)), EndDate = new DateTimeOffset(new DateTime(year, 8, 1)) }));
        }
    }
}
