/*
 * Runs the client engine's sign-in-free queries for cultures, public calendars and schedules, and
 * notices against service hosts that one class fixture opens over the Data folder beside the test
 * assembly. Each test turns an engine call into a blocking result with Wait.For and Wait.Success,
 * then checks counts, sort orders, paging and key lookups against the records in those data files.
 * xUnit builds the fixture once for the class and disposes it after the last test. Every test
 * therefore shares the same hosts and the same engine, including anything that engine caches
 * between calls.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Weldefen.Coolendar2Api.Client;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;
using Weldefen.CoolendarPublicApi.DataContracts;
using Weldefen.Stubs;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// The CoolendarPublic and CoolendarNotice stand-ins, started as their program starts them, on
    /// 127.0.0.1 at the base address of App.config over the shipped data files, and one started
    /// engine with nobody signed in.
    /// </summary>
    public sealed class SessionlessFixture : IDisposable
    {
        /// <summary>
        /// The hosts SessionlessServices.Open returns; they are kept so Dispose can close each one.
        /// </summary>
        readonly ServiceHost[] hosts;

        public SessionlessFixture()
        {
            // The base address comes from the appSettings key in App.config. The data files are
            // read from the Data folder next to the test assembly, so they must be copied to the
            // build output.
            hosts = SessionlessServices.Open(ConfigurationManager.AppSettings["CoolendarSessionlessServicesBaseAddress"], Path.Combine(Path.GetDirectoryName(typeof(SessionlessFixture).Assembly.Location), "Data"));
            Engine = new ClientEngine();
            // StartAsync is called without waiting on it; the tests' first engine calls come only
            // after the fixture's constructor returns.
            Engine.StartAsync();
        }

        public ClientEngine Engine { get; private set; }

        public void Dispose()
        {
            // The engine is disposed before the hosts it talks to are closed.
            Engine.Dispose();
            foreach (var host in hosts)
                host.Close();
        }
    }

    /// <summary>
    /// Taking the fixture through IClassFixture makes all tests below use one engine, which the
    /// cache test depends on.
    /// </summary>
    public class SessionlessTests : IClassFixture<SessionlessFixture>
    {
        readonly ClientEngine engine;

        public SessionlessTests(SessionlessFixture fixture)
        {
            engine = fixture.Engine;
        }

        [Fact]
        public void Cultures_are_counted_listed_sorted_and_found_by_code()
        {
            // With no search words, all three cultures in the data are counted.
            Assert.Equal(3, Wait.Success(Wait.For<int>(cb => engine.GetCultureCountAsync(new CultureFilter(true), cb))));
            // The padded " korea " still matches one culture, so search words are trimmed before
            // matching.
            Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.GetCultureCountAsync(new CultureFilter(true) { SearchWords = " korea " }, cb))));

            // Names sorted descending give ko-KR, ja-JP, en-US; the paging check below relies on
            // this same order.
            var sort = new Sort<CultureSortTarget> { Target = CultureSortTarget.Name, Direction = ListSortDirection.Descending };
            var cultures = Wait.Success(Wait.For<System.Collections.Generic.IList<Culture>>(cb => engine.GetCultureAsync(new CultureFilter(true), null, sort, cb)));
            Assert.Equal(new[] { "ko-KR", "ja-JP", "en-US" }, cultures.Select(p => p.Code));

            // Index 1 with Count 1 skips the first item of the descending list, ko-KR, and returns
            // only ja-JP, so Index counts from zero.
            var page = Wait.Success(Wait.For<System.Collections.Generic.IList<Culture>>(cb => engine.GetCultureAsync(new CultureFilter(true), new Range { Index = 1, Count = 1 }, sort, cb)));
            Assert.Equal("ja-JP", page.Single().Code);

            // The leading space on " en-US" is ignored, and the unknown key "xx-XX" yields no item
            // and raises no error, so exactly one culture comes back.
            var byKey = Wait.Success(Wait.For<System.Collections.Generic.IList<Culture>>(cb => engine.GetCultureByKeyAsync(new[] { " en-US", "xx-XX" }, cb)));
            Assert.Equal("English (United States)", byKey.Single().Name);
        }

        [Fact]
        public void Public_calendars_and_schedules_are_filtered_and_expanded_for_users()
        {
            // Only the calendars of culture ko-KR are wanted: two of them, keys 1 and 3.
            var filter = new PublicCalendarFilter(true) { CultureCodes = new[] { "ko-KR" } };
            Assert.Equal(2, Wait.Success(Wait.For<int>(cb => engine.GetPublicCalendarCountAsync(filter, cb))));
            // Direction is left at its default here, and the expected order is 1 then 3.
            var calendars = Wait.Success(Wait.For<System.Collections.Generic.IList<PublicCalendar>>(cb => engine.GetPublicCalendarAsync(filter, null, new Sort<PublicCalendarSortTarget> { Target = PublicCalendarSortTarget.Name }, cb)));
            Assert.Equal(new[] { 1, 3 }, calendars.Select(p => p.Key));
            Assert.Equal("US holidays", Wait.Success(Wait.For<System.Collections.Generic.IList<PublicCalendar>>(cb => engine.GetPublicCalendarByKeyAsync(new[] { 2 }, cb))).Single().Name);

            // Only schedules of calendar 1 whose dates fall inside this window are counted; two of
            // them do.
            var scheduleFilter = new PublicScheduleFilter(true) { PublicCalendarKeys = new[] { 1 }, StartDate = new DateTime(2026, 2, 1), EndDate = new DateTime(2026, 12, 31) };
            Assert.Equal(2, Wait.Success(Wait.For<int>(cb => engine.GetPublicScheduleCountAsync(scheduleFilter, cb))));
            // Sorted by start date descending, schedule 12 comes before 11.
            var schedules = Wait.Success(Wait.For<System.Collections.Generic.IList<PublicSchedule>>(cb => engine.GetPublicScheduleAsync(scheduleFilter, null, new Sort<PublicScheduleSortTarget> { Target = PublicScheduleSortTarget.StartDate, Direction = ListSortDirection.Descending }, cb)));
            Assert.Equal(new[] { 12, 11 }, schedules.Select(p => p.Key));
            Assert.Equal("Independence Day", Wait.Success(Wait.For<System.Collections.Generic.IList<PublicSchedule>>(cb => engine.GetPublicScheduleByKeyAsync(new[] { 20 }, cb))).Single().Title);

            // No sort is passed. Schedules for users 2 and 3 inside the window are expected as 10,
            // 11, 12, so this also asserts the order the engine returns them in.
            var real = Wait.Success(Wait.For<System.Collections.Generic.IList<PublicSchedule>>(cb => engine.GetRealPublicScheduleAsync(new RealPublicScheduleFilter(true) { UserKeys = new[] { 2, 3 }, StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 6, 1) }, cb)));
            Assert.Equal(new[] { 10, 11, 12 }, real.Select(p => p.Key));
        }

        [Fact]
        public void Notices_are_found_for_a_user_and_at_a_time()
        {
            // User 1 has two notices.
            Assert.Equal(2, Wait.Success(Wait.For<int>(cb => engine.GetNoticeCountAsync(new NoticeFilter(true) { UserKey = 1 }, cb))));
            // For user 3, the first two notices by descending start date are 2 and then 3.
            var notices = Wait.Success(Wait.For<System.Collections.Generic.IList<Notice>>(cb => engine.GetNoticeAsync(new NoticeFilter(true) { UserKey = 3 }, new Range { Index = 0, Count = 2 }, new Sort<NoticeSortTarget> { Target = NoticeSortTarget.StartDate, Direction = ListSortDirection.Descending }, cb)));
            Assert.Equal(new[] { 2, 3 }, notices.Select(p => p.Key));
            Assert.Equal("New version", Wait.Success(Wait.For<System.Collections.Generic.IList<Notice>>(cb => engine.GetNoticeByKeyAsync(new[] { 2 }, cb))).Single().Title);

            // These are the notices in effect for user 3 at the given date.
            var keys = Wait.Success(Wait.For<System.Collections.Generic.IList<ThenNoticeKey>>(cb => engine.GetThenNoticeKeyAsync(new ThenNoticeFilter(true) { UserKey = 3, Date = new DateTime(2026, 1, 15) }, cb)));
            // The keys are sorted before comparing because the call promises no order.
            Assert.Equal(new[] { 1, 3 }, keys.Select(p => p.NoticeKey).OrderBy(p => p));
        }

        [Fact]
        public void A_search_through_the_cache_answers_the_same()
        {
            var filter = new NoticeFilter(true) { SearchWords = "server maintenance" };
            // No range and no sort are passed; only the search words select notices.
            var first = Wait.Success(Wait.For<System.Collections.Generic.IList<Notice>>(cb => engine.GetNoticeAsync(filter, null, null, cb)));
            // The same words with extra and padding spaces go through the engine a second time.
            var cached = Wait.Success(Wait.For<System.Collections.Generic.IList<Notice>>(cb => engine.GetNoticeAsync(new NoticeFilter(true) { SearchWords = "  server   maintenance " }, null, null, cb)));
            Assert.Equal(new[] { 1 }, first.Select(p => p.Key));
            // Assert.Same requires the very same Notice instance. The second answer must therefore
            // come from the engine's cache, which holds only if the padded words are treated as
            // the same filter as the first call.
            Assert.Same(first.Single(), cached.Single());
        }
    }
}
