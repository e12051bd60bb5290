/*
 * Seeds the community database once for the Plugins collection and creates the importer that the
 * handler tests draw their handlers from. The constructor inserts four groups, two ranks, four
 * members and four group memberships through ExecuteCommunity, whose @p0, @p1 and following
 * placeholders take the arguments in order. DbHandlerImporter is created last, after the rows
 * exist.
 */
using System;
using Server.Tests;
using Weldefen.Coolendar2Api.Data;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The test databases (Server.Tests' TestDatabases), the community one seeded. The plug-ins are
    /// imported by name from the DbHandlers folder beside the test assembly.
    /// </summary>
    public class PluginsFixture : TestDatabases
    {
        /// <summary>
        /// The private setter means this is set once in the constructor and read by every test in
        /// the collection.
        /// </summary>
        public DbHandlerImporter Importer { get; private set; }

        // Groups 1 (top) > 2, 3; 4 is a guest group. Bob stands in two groups, Carol in none.
        public PluginsFixture()
        {
            // Parent -1 is what the root group filter matches for group 1, which reads back with a
            // null parent. The guest group uses -100.
            const string group = "INSERT INTO CD_Group (K_GroupID, K_GroupID_P, GroupName, Position, IsGuestGroup) VALUES (@p0, @p1, @p2, @p3, @p4)";
            ExecuteCommunity(group, 1, -1, "Headquarters", 0, 0);
            ExecuteCommunity(group, 2, 1, "Sales Team", 1, 0);
            ExecuteCommunity(group, 3, 1, "Dev Team", 2, 0);
            ExecuteCommunity(group, 4, -100, "Guests", 0, 1);
            ExecuteCommunity("INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", 1, "Manager");
            ExecuteCommunity("INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", 2, "Staff");
            // Gender true reads back as IsMan false. Members 3 and 4 have a null bSolar, and
            // member 4 has no birth date.
            const string member = "INSERT INTO CD_Member (K_MemberID, MemberID, MemberName, Passwd, bAdmin, Gender, IsGuestMember, bSolar, BirthDay) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)";
            ExecuteCommunity(member, 1, "alice", "Alice Kim", "apple", true, true, false, true, new DateTime(1990, 3, 15));
            ExecuteCommunity(member, 2, "bob", "Bob Lee", "banana", false, false, false, false, new DateTime(1985, 8, 15));
            ExecuteCommunity(member, 3, "carol", "Carol Park", "cherry", false, true, false, DBNull.Value, new DateTime(1992, 9, 25));
            ExecuteCommunity(member, 4, "dave", "Dave Choi", "durian", false, false, true, DBNull.Value, DBNull.Value);
            const string relation = "INSERT INTO CD_Relation (K_GroupID, K_RankID, K_MemberID) VALUES (@p0, @p1, @p2)";
            // The values are group, rank and member in that order. Member 2 has two rows and
            // member 3 none.
            ExecuteCommunity(relation, 1, 1, 1);
            ExecuteCommunity(relation, 2, 2, 2);
            ExecuteCommunity(relation, 3, 2, 2);
            ExecuteCommunity(relation, 4, 2, 4);
            // These names are given as the plug-ins' metadata reports them; the importer test
            // shows other casings find them too.
            Importer = new DbHandlerImporter("CoolMessengerSqlCe4", "SqlCe4");
        }
    }

    /// <summary>
    /// Every class marked with this collection name shares one PluginsFixture instance, and xUnit
    /// runs those classes one after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("Plugins")]
    public class PluginsCollection : ICollectionFixture<PluginsFixture>
    {
    }
}
