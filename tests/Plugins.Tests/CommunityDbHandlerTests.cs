/*
 * Exercises the community database handler loaded by DbHandlerImporter against the rows
 * PluginsFixture inserts. The tests cover sign-in by id or key with a password, the crypt type,
 * the filtered, sorted and paged group, rank and user lists, and birthday topics. Each test asks
 * the shared fixture's importer for a new handler and disposes it at the end of its using block.
 * The fixture is shared across the Plugins collection, so a test that adds rows, as the crypt type
 * test does, deletes them again in finally.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Weldefen.Coolendar2Api.Data;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The CoolMessengerSqlCe4 plug-in (009) over the community database: the lookups sign-in,
    /// the group, rank and user lists and the birthday topics rest on.
    /// </summary>
    [Collection("Plugins")]
    public class CommunityDbHandlerTests
    {
        /// <summary>
        /// This is shared by every class in the collection, so its database is seeded only once.
        /// </summary>
        private readonly PluginsFixture fixture;

        public CommunityDbHandlerTests(PluginsFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ImporterFindsBothPluginsByTheConfiguredNamesOnly()
        {
            // Both names are matched regardless of case: the lower-case and upper-case names here
            // find the plug-ins whose metadata reports CoolMessengerSqlCe4 and SqlCe4.
            var importer = new DbHandlerImporter("coolmessengersqlce4", "SQLCE4");

            Assert.Equal("CoolMessengerSqlCe4", importer.CommunityDbHandlerMetadata.Name);
            Assert.Equal("SqlCe4", importer.CoolendarDbHandlerMetadata.Name);
            using (var community = importer.CreateCommunityDbHandler())
                Assert.Equal("CoolMessengerSqlCe4CommunityDbHandler", community.GetType().Name);
            using (var coolendar = importer.CreateCoolendarDbHandler())
                Assert.Equal("SqlCe4CoolendarDbHandler", coolendar.GetType().Name);
            // A community plug-in name with no match makes the constructor throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new DbHandlerImporter("CoolMessengerSqlServer2005", "SqlCe4"));
        }

        [Fact]
        public void SignInLookupsNeedTheRightPasswordAndAGroup()
        {
            using (var handler = fixture.Importer.CreateCommunityDbHandler())
            {
                // Member 1 is the fixture's only admin. It is stored with Gender true, which reads
                // back as IsMan false.
                var alice = handler.GetUser("alice", "apple");
                Assert.Equal(1, alice.Key);
                Assert.True(alice.IsAdmin);
                Assert.False(alice.IsMan);
                Assert.True(alice.IsAvailable);
                // A wrong password and an unknown id both give null rather than throwing.
                Assert.Null(handler.GetUser("alice", "pear"));
                Assert.Null(handler.GetUser("nobody", "apple"));
                // Member 3 gives the right password but has no CD_Relation row, and it is also the
                // one user listed as unavailable; sign-in still returns null.
                Assert.Null(handler.GetUser("carol", "cherry"));
                // The key overload checks the password the same way the id overload does.
                Assert.Equal("bob", handler.GetUser(2, "banana").Id);
                Assert.Null(handler.GetUser(2, "apple"));
                Assert.Equal(2, handler.GetUserKey("bob"));
                Assert.Null(handler.GetUserKey("nobody"));
            }
        }

        [Fact]
        public void CryptTypeIsReadFromTheServerTable()
        {
            using (var handler = fixture.Importer.CreateCommunityDbHandler())
                Assert.Equal(0, handler.GetCryptType());

            PluginsFixture.ExecuteCommunity("INSERT INTO CD_Server (CryptType) VALUES (@p0)", 1);
            try
            {
                using (var handler = fixture.Importer.CreateCommunityDbHandler())
                    Assert.Equal(1, handler.GetCryptType());
            }
            finally
            {
                // The row is deleted in finally so the other tests in the collection see the empty
                // table again.
                PluginsFixture.ExecuteCommunity("DELETE FROM CD_Server");
            }
        }

        [Fact]
        public void GroupRankAndUserFiltersApplyTheirConditionsAndSearchWords()
        {
            using (var handler = fixture.Importer.CreateCommunityDbHandler())
            {
                // The root filter finds only group 1, which is stored with parent -1 and read back
                // with a null ParentKey. The guest group, stored with parent -100, is not
                // returned.
                var top = Assert.Single(handler.GetGroup(new GroupFilter(true) { ParentKey = GroupFilter.RootParentKey }));
                Assert.Equal(1, top.Key);
                Assert.Null(top.ParentKey);
                // The children of group 1 whose names contain "team" match "Team", and sorting by
                // name descending puts Sales Team before Dev Team.
                var teams = handler.GetGroup(new GroupFilter(true) { ParentKey = 1, SearchWords = "team" }, null,
                    new Sort<GroupSortTarget> { Target = GroupSortTarget.Name, Direction = ListSortDirection.Descending });
                Assert.Equal(new[] { "Sales Team", "Dev Team" }, teams.Select(g => g.Name));
                // Four groups are seeded and the default filter counts three of them.
                Assert.Equal(3, handler.GetGroupCount(new GroupFilter(true)));
                // A lookup by keys returns guest group 4 as well, in the order the keys were
                // given.
                Assert.Equal(new[] { 2, 4 }, handler.GetGroup(new[] { 2, 4 }).Select(g => g.Key));

                Assert.Equal(new[] { "Manager" }, handler.GetRank(new RankFilter(true) { SearchWords = "man" }).Select(r => r.Name));

                Assert.Equal(new[] { 2 }, handler.GetUser(new UserFilter(true) { GroupKey = 3 }).Select(u => u.Key));
                // "lee" matches the name Bob Lee. The next line restricts the search to ids, where
                // no member id contains it.
                Assert.Equal(new[] { 2 }, handler.GetUser(new UserFilter(true) { SearchWords = "lee", SearchTargets = UserSearchTargets.Name }).Select(u => u.Key));
                Assert.Empty(handler.GetUser(new UserFilter(true) { SearchWords = "lee", SearchTargets = UserSearchTargets.Id }));
                // Member 3 is the only unavailable member, so this filter returns just that key.
                Assert.Equal(new[] { 3 }, handler.GetUser(new UserFilter(true) { IsAvailable = false }).Select(u => u.Key));
                Assert.Equal(1, handler.GetUserCount(new UserFilter(true) { IsAdmin = true }));
                // Member 2 has two relation rows, in groups 2 and 3. The keys are ordered here
                // because the handler's row order is not part of the check.
                Assert.Equal(new[] { 2, 3 }, handler.GetUserStanding(new[] { 2 }).Select(s => s.GroupKey).OrderBy(k => k));
            }
        }

        [Fact]
        public void UserPagesFollowTheSort()
        {
            using (var handler = fixture.Importer.CreateCommunityDbHandler())
            {
                // IsAvailable null drops the availability condition, so member 3 is listed. Sorted
                // descending, the names run Dave Choi, Carol Park, Bob Lee and Alice Kim, and
                // Index 1 with Count 2 returns the second and third of these.
                var page = handler.GetUser(new UserFilter(true) { IsAvailable = null }, new Range { Index = 1, Count = 2 },
                    new Sort<UserSortTarget> { Target = UserSortTarget.Name, Direction = ListSortDirection.Descending });

                Assert.Equal(new[] { "Carol Park", "Bob Lee" }, page.Select(u => u.Name));
                Assert.Equal(new[] { false, true }, page.Select(u => u.IsAvailable));
            }
        }

        [Fact]
        public void BirthdayTopicsFallOnSolarAndLunarDates()
        {
            using (var handler = fixture.Importer.CreateCommunityDbHandler())
            {
                // Bob's lunar birthday, the 15th of the 8th month, is 25 September in 2026.
                var lunar = Assert.Single(handler.GetRealTopic(Window(new DateTime(2026, 9, 1), new DateTime(2026, 10, 1), TopicTypes.Birthday)));
                // The topic comes back as an all-day birthday for the single user key 2.
                Assert.Equal(TopicType.Birthday, lunar.Type);
                Assert.Equal(new[] { 2 }, lunar.UserKeys);
                Assert.Equal(new DateTime(2026, 9, 25), lunar.StartDate.Date);
                Assert.True(lunar.IsAllDay);

                // Null Types takes every topic type. In March the only birthday is member 1's
                // solar one, 15 March from the 1990 birth date.
                var solar = Assert.Single(handler.GetRealTopic(Window(new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), null)));
                Assert.Equal(new[] { 1 }, solar.UserKeys);
                Assert.Equal(new DateTime(2026, 3, 15), solar.StartDate.Date);

                // Restricting Types to Leave drops that birthday. Member 3's 25 September birth
                // date, which has a null bSolar, also produced no topic in the September window
                // above.
                Assert.Empty(handler.GetRealTopic(Window(new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), TopicTypes.Leave)));
            }
        }

        private static RealTopicFilter Window(DateTime start, DateTime end, TopicTypes? types)
        {
            // Local DateTime values become DateTimeOffset with the machine's offset, so the window
            // follows the test machine's time zone.
            return new RealTopicFilter(true) { StartDate = new DateTimeOffset(start), EndDate = new DateTimeOffset(end), Types = types };
        }
    }
}
