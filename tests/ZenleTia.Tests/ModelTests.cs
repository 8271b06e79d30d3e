/*
 * Tests the bell models: groups and playlists surviving XmlSerializer, and a playlist's conversion
 * to bell code and menu text. It also covers schedule naming, validity and order, group type
 * rules, file validation, and sorting, moving and shuffling. GroupItem.Groups is static and
 * shared, so each test clears it before and after, and the helpers register every group they make
 * there. Invariant culture is set once when the module loads, so times read like "07:05 PM" on any
 * machine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using EltaRo.API;
using EltaRo.Model;
using Xunit;

// GroupItem.Groups is one static list, which schedules and playlists look names up in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleTia.Tests
{
    /// <summary>
    /// The module initializer runs when the test assembly loads, before any test.
    /// </summary>
    static class Culture
    {
        // Schedule names and stored times follow the current culture.
        [ModuleInitializer]
        internal static void UseInvariant() => CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
    }

    public class ModelTests : IDisposable
    {
        /// <summary>
        /// Clearing in both places keeps groups from one test out of the next, even when a test
        /// fails midway.
        /// </summary>
        public ModelTests() => GroupItem.Groups.Clear();
        public void Dispose() => GroupItem.Groups.Clear();

        /// <summary>
        /// Each file gets the duration "00:00:01". The group is added to GroupItem.Groups so
        /// schedules can find it by name.
        /// </summary>
        static GroupItem Group(string name, int type = 0, int repeat = 0, string menu = null, params string[] files)
        {
            var group = new GroupItem { Name = name, Type = type, Repeat = repeat, MenuText = menu };
            foreach (var file in files)
                group.AddFile(new FileItem(file, "00:00:01"));
            GroupItem.Groups.Add(group);
            return group;
        }

        /// <summary>
        /// Only the time of day matters; the date is fixed and groups are added by name.
        /// </summary>
        static Schedule At(int hour, int minute, params string[] groups)
        {
            var schedule = new Schedule { Time = new DateTime(2024, 1, 1, hour, minute, 0) };
            foreach (var group in groups)
                schedule.AddGroup(group);
            return schedule;
        }

        /// <summary>
        /// New schedules start with every day on, as the name and week tests below show, so turning
        /// five days off leaves Monday and Friday.
        /// </summary>
        static void OnlyMondayAndFriday(Schedule schedule)
        {
            schedule.Sunday = schedule.Tuesday = schedule.Wednesday = schedule.Thursday = schedule.Saturday = false;
        }

        /// <summary>
        /// Serializes to a string and reads it back with XmlSerializer, giving a fresh object
        /// graph.
        /// </summary>
        static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var text = new StringWriter();
            serializer.Serialize(text, value);
            return (T)serializer.Deserialize(new StringReader(text.ToString()));
        }

        [Fact]
        public void GroupsAndPlaylistsSurviveTheXmlStore()
        {
            var toll = new GroupItem { Name = "Toll", Type = 5, Repeat = 1, MenuText = "Hour toll" };
            toll.AddFile(new FileItem("./Datas/Toll/bell.wav", "00:00:03"));
            var groups = RoundTrip(new ObservableCollection<GroupItem> { toll, new GroupItem { Name = "Songs" } });

            Assert.Equal(new[] { "Toll", "Songs" }, groups.Select(g => g.Name));
            // Type 5 gives prefix "B" and repeat 1 gives suffix "H"; a group left at type 0 reads
            // back with prefix "X".
            Assert.Equal((5, "B", 1, "H", "Hour toll"), (groups[0].Type, groups[0].Prefix, groups[0].Repeat, groups[0].Suffix, groups[0].MenuText));
            Assert.Equal("X", groups[1].Prefix);
            var file = Assert.Single(groups[0].Files);
            Assert.Equal(("./Datas/Toll/bell.wav", "bell.wav", "00:00:03"), (file.FilePath, file.Name, file.Description));

            // The schedule below resolves its group names against the static list, so the
            // read-back groups go in first.
            foreach (var group in groups)
                GroupItem.Groups.Add(group);
            var schedule = At(19, 5, "Toll");
            OnlyMondayAndFriday(schedule);
            var playLists = RoundTrip(new ObservableCollection<PlayList> { new PlayList { Name = "Main", Schedules = { schedule } } });

            var stored = Assert.Single(Assert.Single(playLists).Schedules);
            Assert.Equal("Main", playLists[0].Name);
            Assert.Equal(new TimeSpan(19, 5, 0), stored.Time.TimeOfDay);
            Assert.Equal((false, true, false, true), (stored.Sunday, stored.Monday, stored.Thursday, stored.Friday));
            Assert.Equal(new[] { "Toll" }, stored.Groups);
            Assert.Equal("07:05 PM-Mo Fr", stored.Name);
        }

        [Fact]
        public void PlaylistConvertsToBellAndMenuText()
        {
            Group("Hours", type: 1, repeat: 0, menu: "Hour");
            Group("Toll", type: 5, repeat: 1);
            // convertFiles hands type 0 groups a free prefix before it reads the codes.
            Group("Songs", repeat: 2, menu: "Morning songs").Prefix = GroupItem.FREE_PREFIX[0];
            var morning = At(6, 30, "Hours");
            var evening = At(19, 5, "Songs", "Toll", "Gone");
            OnlyMondayAndFriday(evening);
            var playList = new PlayList { ScrollText = "Welcome", Schedules = { morning, evening } };

            // Every day leaves the week byte out; Monday and Friday give 128+2+32 = A2.
            Assert.Equal("Welcome\n0630HX\nA21905BHF2\n\n", playList.HexCode);
            // Only groups with menu text give a menu line, written as prefix, colon and text; Toll
            // has none.
            Assert.Equal("H:Hour\nF:Morning songs\n", playList.MenuCode);
            // By the end, the missing group "Gone" is no longer in the schedule.
            Assert.Equal(new[] { "Songs", "Toll" }, evening.Groups);
        }

        [Fact]
        public void ScheduleRules()
        {
            var schedule = At(19, 5);
            // With every day on, the name is the time alone.
            Assert.Equal("07:05 PM", schedule.Name);
            OnlyMondayAndFriday(schedule);
            Assert.Equal("07:05 PM-Mo Fr", schedule.Name);
            Assert.True(schedule.isValid());
            schedule.Monday = schedule.Friday = false;
            // A schedule with no day left is not valid.
            Assert.False(schedule.isValid());

            // The time of day orders before the week.
            var earlyEveryDay = At(6, 0);
            var lateMonday = At(7, 0);
            OnlyMondayAndFriday(lateMonday);
            Assert.True(earlyEveryDay.CompareTo(lateMonday) < 0);
            Assert.True(lateMonday.CompareTo(earlyEveryDay) > 0);
            var earlyMonday = At(6, 0);
            OnlyMondayAndFriday(earlyMonday);
            // At the same time, the Monday-and-Friday schedule orders before the every-day one.
            Assert.True(earlyMonday.CompareTo(earlyEveryDay) < 0);
        }

        [Fact]
        public void ScheduleGroupsCopyMoveAndFollowARename()
        {
            var bell = Group("Bell");
            Group("Hours");
            Group("Toll");
            var schedule = At(8, 0, "Bell", "Hours", "Toll");

            // The copy has its own group list and starts unselected, while a new schedule starts
            // selected.
            var copy = new Schedule(schedule);
            Assert.True(schedule.IsSelected);
            Assert.False(copy.IsSelected);
            Assert.Equal(schedule.Name, copy.Name);
            copy.RemoveGroup("Hours");
            Assert.Equal(new[] { "Bell", "Hours", "Toll" }, schedule.Groups);

            // Move(0, 2) takes the first group out and puts it last.
            schedule.Move(0, 2);
            Assert.Equal(new[] { "Hours", "Toll", "Bell" }, schedule.Groups);

            bell.Name = "Big Bell";
            // UpdateGroup renames in place, keeping the group's position.
            schedule.UpdateGroup("Bell", "Big Bell");
            Assert.Equal(new[] { "Hours", "Toll", "Big Bell" }, schedule.Groups);
        }

        [Fact]
        public void GroupTypeSetsPrefixAndLimits()
        {
            Assert.Equal(new[] { "X", "H", "W", "M", "D", "B", "R", "A", "C", "E" },
                Enumerable.Range(0, 10).Select(type => new GroupItem { Type = type }.Prefix));
            // Hours allow 24 files, week days 7, months 12 and days 31; types 0 and 5 allow 255.
            Assert.Equal(new[] { 255, 24, 7, 12, 31, 255 },
                Enumerable.Range(0, 6).Select(type => new GroupItem { Type = type }.MaxItems));
            Assert.Equal("D", new GroupItem { Repeat = 13 }.Suffix);

            var weekDays = new GroupItem { Type = 2 };
            for (int i = 0; i < 6; i++)
                weekDays.AddFile(new FileItem("day" + i + ".wav", ""));
            Assert.True(weekDays.CanAdd);
            // The seventh file reaches the week-day limit, so CanAdd turns false.
            weekDays.AddFile(new FileItem("day6.wav", ""));
            Assert.False(weekDays.CanAdd);
        }

        [Fact]
        public void GroupValidateDropsMissingFilesAndFilesPastTheLimit()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var paths = Enumerable.Range(1, 9).Select(i => Path.Combine(folder, "W" + i + ".wav")).ToArray();
                // Index 1 is skipped, so W2.wav never exists on disk.
                foreach (var path in paths.Where((p, i) => i != 1))
                    File.WriteAllText(path, "");
                var weekDays = Group("Week", type: 2, files: paths);

                Assert.True(weekDays.validate());
                // Of the nine files, W8 and W9 lie past the seven allowed for week days and W2 is
                // missing, which leaves six.
                Assert.Equal(new[] { "W1.wav", "W3.wav", "W4.wav", "W5.wav", "W6.wav", "W7.wav" }, weekDays.Files.Select(f => f.Name));
                Assert.True(weekDays.IsDirty);
                // validate returns true after dropping files and false on a second run with
                // nothing left to drop.
                Assert.False(weekDays.validate());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void GroupFilesSortByNameAndMove()
        {
            var songs = Group("Songs", files: new[] { "./Datas/Songs/b.wav", "./Datas/Songs/A.wav", "./Datas/Songs/c.wav" });
            songs.Sort();
            Assert.Equal(new[] { "A.wav", "b.wav", "c.wav" }, songs.Files.Select(f => f.Name));
            songs.Move(0, 2);
            Assert.Equal(new[] { "b.wav", "c.wav", "A.wav" }, songs.Files.Select(f => f.Name));
        }

        [Fact]
        public void PlaylistCopyAndFileCount()
        {
            Group("Toll", type: 5, files: new[] { "B1.wav", "B2.wav" });
            Group("Hours", type: 1, files: new[] { "H1.wav" });
            var original = new PlayList { Name = "Main", ScrollText = "Welcome", Schedules = { At(6, 0, "Toll", "Hours"), At(7, 0, "Toll") } };

            // Toll is used by both schedules, but its two files count once, together with Hours'
            // one file, giving 3 rather than 5.
            Assert.Equal(3, original.FileCount);

            var copy = new PlayList(original);
            // The copy takes the scroll text and an equal HexCode but no name, and gets new
            // schedule objects rather than sharing the original's.
            Assert.Null(copy.Name);
            Assert.Equal("Welcome", copy.ScrollText);
            Assert.Equal(2, copy.Schedules.Count);
            Assert.Empty(copy.Schedules.Intersect(original.Schedules));
            Assert.Equal(original.HexCode, copy.HexCode);
        }

        [Fact]
        public void AudioOrderSortsAndShuffles()
        {
            var schedules = new ObservableCollection<Schedule> { At(9, 0), At(6, 0), At(7, 30) };
            var moves = 0;
            schedules.CollectionChanged += (s, e) => moves++;
            Utility.Sort(schedules, (Schedule a, Schedule b) => a.CompareTo(b));
            Assert.Equal(new[] { 6, 7, 9 }, schedules.Select(s => s.Time.Hour));
            // Utility.Sort reorders with Move, which raises CollectionChanged.
            Assert.True(moves > 0);

            var songs = Group("Songs", files: Enumerable.Range(1, 20).Select(i => i + ".wav").ToArray());
            var before = songs.Files.ToList();
            var changed = false;
            // A shuffle may give back the same order, so up to ten tries are made; with 20 files,
            // that is unlikely every time.
            for (int i = 0; i < 10 && !changed; i++)
            {
                songs.Shuffle();
                changed = !before.SequenceEqual(songs.Files);
            }
            Assert.True(changed);
            // The shuffled group still holds the same twenty files.
            Assert.Equal(before.OrderBy(f => f.Name), songs.Files.OrderBy(f => f.Name));
        }
    }
}
