/*
 * Describes one timed entry of a playlist: a time of day, the weekdays it runs on and an ordered
 * list of group paths. Setting Time or any day flag rebuilds the display Name through updateName.
 * The day flags also make up the Week mask that HexCode and CompareTo use. Reading Groups drops
 * any path that GroupItem.getGroup cannot resolve, so every group operation works on the pruned
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace EltaRo.Model
{

    public class Schedule : ViewModelBase
    {
        private DateTime _time;
        private List<string> _groups;
        private string _name;
        private string _description;
        private bool _isPlaying;
        /// <summary>
        /// Every day starts enabled, which makes Week 255 and leaves the days out of both Name and
        /// HexCode.
        /// </summary>
        private bool _sunday = true;
        private bool _monday = true;
        private bool _tuesday = true;
        private bool _wednesday = true;
        private bool _thursday = true;
        private bool _friday = true;
        private bool _saturday = true;
        private MaterialDesignThemes.Wpf.PackIconKind _playStopIcon = MaterialDesignThemes.Wpf.PackIconKind.Play;

        public Schedule()
        {
            _groups = new List<string>();
        }

        public Schedule(Schedule src)
        {
            _sunday = src._sunday;
            _monday = src._monday;
            _tuesday = src._tuesday;
            _wednesday = src._wednesday;
            _thursday = src._thursday;
            _friday = src._friday;
            _saturday = src._saturday;
            // Assigned after the day flags so that the setter's updateName builds Name from the
            // copied days; the new schedule starts unselected.
            Time = new DateTime(src._time.Ticks);
            _groups = new List<string>(src._groups);
            _isSelected = false;
            _description = src._description;
        }

        [XmlIgnore]
        public MaterialDesignThemes.Wpf.PackIconKind PlayStopIcon { get => _playStopIcon; set => SetProperty(ref _playStopIcon, value); }

        [XmlIgnore]
        public bool IsPlaying { get => _isPlaying; set
            {
                // PlayStopIcon follows the state, showing Stop while playing and Play otherwise.
                SetProperty(ref _isPlaying, value);
                    PlayStopIcon = _isPlaying ? MaterialDesignThemes.Wpf.PackIconKind.Stop : MaterialDesignThemes.Wpf.PackIconKind.Play;
            }
        }

        /// <summary>
        /// Renames in place and keeps the group's position; it reads _groups directly, so no
        /// pruning happens here.
        /// </summary>
        public void UpdateGroup(string oldName, string newName)
        {
            int i = _groups.IndexOf(oldName);
            if (i!=-1)
            {
                _groups.RemoveAt(i);
                _groups.Insert(i, newName); 
            }
        }

        [XmlArray("Groups")]
        public List<string> Groups
        {
            get
            {
                // Removes in place every path whose lookup returns null; i advances only when the
                // entry at i stays, so adjacent stale paths are all dropped.
                int i = 0;
                while (i < _groups.Count)
                {
                    string path = _groups[i];
                    if (GroupItem.getGroup( path) == null)
                    {
                        _groups.Remove(path);
                        continue;
                    }
                    ++i;
                }
                return _groups;
            }
            set { SetProperty(ref _groups, value); }
        }

        [XmlIgnore]
        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }

        [XmlAttribute("Description")]
        public string Description { get { return _description; } set { SetProperty(ref _description, value); } }
        [XmlIgnore]
        public DateTime Time { 
            get {
                return _time; 
            } set { 
                SetProperty(ref _time, value);
                updateName();
            }
        }

        private void updateName()
        {
            // Example: 08:15 with only Monday gives "08:15 AM" + "-Mo ", which is trimmed to
            // "08:15 AM-Mo"; with all days set, Week is 255 and Name is just "08:15 AM".
            string days = "-";
            if (Week != 255)
            {
                if (Sunday) days += "Su ";
                if (Monday) days += "Mo ";
                if (Tuesday) days += "Tu ";
                if (Wednesday) days += "We ";
                if (Thursday) days += "Th ";
                if (Friday) days += "Fr ";
                if (Saturday) days += "Sa ";
            }
            else
                days = "";
            Name = (_time.ToString("hh:mm tt") + days).Trim();
        }

        [XmlAttribute("Time")]
        public string TimeStr
        {
            // Only the short time is written, in the current culture's format; on reading,
            // DateTime.Parse supplies the date and the Time setter rebuilds Name.
            get
            {
                return _time.ToShortTimeString();
            }
            set
            {
                DateTime dt = DateTime.Parse(value);
                Time = dt;
            }
        }
        public override string ToString()
        {
            return "Schedule" + ((_time == DateTime.MinValue) ? "" : " - "+_name);
        }

        public bool Sunday { get => _sunday; set { SetProperty(ref _sunday, value); updateName(); } }
        public bool Monday { get => _monday; set { SetProperty(ref _monday, value); updateName(); } }
        public bool Tuesday { get => _tuesday; set { SetProperty(ref _tuesday, value); updateName(); } }
        public bool Wednesday { get => _wednesday; set { SetProperty(ref _wednesday, value); updateName(); } }
        public bool Thursday { get => _thursday; set { SetProperty(ref _thursday, value); updateName(); } }
        public bool Friday { get => _friday; set { SetProperty(ref _friday, value); updateName(); } }
        public bool Saturday { get => _saturday; set { SetProperty(ref _saturday, value); updateName(); } }
        /// <summary>
        /// Bit 7 is always set and bits 0 to 6 stand for Sunday to Saturday, so all days give 255;
        /// for example, Monday and Friday give 128 + 2 + 32 = 162.
        /// </summary>
        private int Week { get
            {
                int week = 128;
                if (Sunday) week += 1;
                if (Monday) week += 2;
                if (Tuesday) week += 4;
                if (Wednesday) week += 8;
                if (Thursday) week += 16;
                if (Friday) week += 32;
                if (Saturday) week += 64;
                return week;
            } }
        [XmlIgnore]
        public string HexCode
        {
            get
            {
                List<string> groups = new List<string>();

                StringBuilder sb = new StringBuilder();
                // Days are written only when they are not all set; for example, Monday and Friday
                // at 14:05 give "A2" then "1405", and every day at 07:30 gives just "0730".
                int week = Week;
                if (week != 255)
                    sb.Append(week.ToString("X"));
                sb.Append(Time.ToString("HHmm"));
                foreach (string path in Groups)
                {
                    GroupItem gr = GroupItem.getGroup(path);
                    // Inserting at 0 writes each group's Prefix+Suffix in reverse list order;
                    // unresolved paths are skipped.
                    if (gr != null)
                        groups.Insert(0,gr.Prefix+gr.Suffix);
                }
                foreach (var gr in groups)
                    sb.Append(gr);
                return sb.ToString();
            }
        }

        public int CompareTo(Schedule schedule)
        {
            // When each comparison yields -1, 0 or 1, the time term shifted by 8 (±256) outweighs
            // the week term, so schedules order by time of day first and by Week only when the
            // times are equal.
            return Week.CompareTo( schedule.Week) + (Time.TimeOfDay.CompareTo(schedule.Time.TimeOfDay) << 8);
        }

        public void AddGroup(string path)
        {
            Groups.Add(path);
        }

        public void RemoveGroup(string path)
        {
            Groups.Remove(path);
        }

        /// <summary>
        /// Indices refer to the pruned Groups list, and the item is removed before inserting, so
        /// newIndex counts positions after the removal.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            string o = Groups[oldIndex];
            Groups.RemoveAt(oldIndex);
            Groups.Insert(newIndex, o);
        }

        private bool _isSelected = true;
        public bool IsSelected { 
            get => _isSelected; 
            set { SetProperty(ref _isSelected, value); } 
        }

        /// <summary>
        /// True when at least one day is set.
        /// </summary>
        public bool isValid()
        {
            return (_sunday || _monday || _tuesday || _wednesday || _thursday || _friday || _saturday);
        }
    }
}
