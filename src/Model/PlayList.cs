/*
 * Models a playlist that is serialized to XML as a GroupItem element holding its scroll text,
 * name, description, selection flag and set of schedules. Its read-only properties derive output
 * from the schedules. HexCode writes the scroll text followed by one line per schedule. Groups,
 * MenuCode and FileCount work over the distinct group paths the schedules use, and each path is
 * looked up with GroupItem.getGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace EltaRo.Model
{
    [XmlRoot(ElementName = "GroupItem")]
    public class PlayList : ViewModelBase
    {
        private string _name;
        private string _description;
        private string _scrollText;
        private bool _isSelected;
        private HashSet<Schedule> _schedules;


        /// <summary>
        /// Copies the scroll text and a fresh copy of each schedule, so editing the copy's
        /// schedules leaves the source untouched; name, description and selection are not copied.
        /// </summary>
        public PlayList(PlayList copy)
        {
            _schedules = new HashSet<Schedule>();
            foreach (Schedule s in copy.Schedules)
                _schedules.Add(new Schedule(s));
            _scrollText = copy._scrollText;
        }

        public PlayList()
        {
            _schedules = new HashSet<Schedule>();
            _scrollText = "ZenleTia 5.0  -  Electronics Bell    Support Call : 90000 12345        ";
        }

        [XmlAttribute("ScrollText")]
        public string ScrollText { get { return _scrollText; } set { SetProperty(ref _scrollText, value); } }

        /// <summary>
        /// Read back trimmed while the stored value keeps any spaces; null stays null.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get { return _name?.Trim(); } set { SetProperty(ref _name, value); } }
        [XmlAttribute("Description")]
        public string Description { get { return _description; } set { SetProperty(ref _description, value); } }
        [XmlArray]
        public HashSet<Schedule> Schedules { get { return _schedules; } set { SetProperty(ref _schedules, value); } }

        public string getFreePrefix()
        {
            string[] prefixs =
            {
                "A","B","C","D","E","F","G","H","I","J","K","L","M",
                "N","O","P","Q","R","S","T","U","V","W","X","Y","Z",
            };
            return "";
        }
        [XmlAttribute("Selected")]
        public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }
        public override string ToString()
        {
            return "Playlist" + ((_name == null || _name == "") ? "" : " - " + _name);
        }
        [XmlIgnore]
        public string HexCode
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(ScrollText).Append("\n");
                foreach (var schedule in Schedules)
                {
                    sb.Append(schedule.HexCode).Append("\n");
                }
                // The output ends with an empty line: the scroll text line, one HexCode line per
                // schedule, then a lone newline.
                sb.Append("\n");
                return sb.ToString();
            }
        }
        [XmlIgnore]
        public string MenuCode
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string path in Groups)
                {
                    GroupItem gr = GroupItem.getGroup(path);
                    // Paths whose lookup fails are skipped; each written entry has the form
                    // Prefix:MenuText.
                    if (gr != null && gr.MenuText != "")
                        sb.Append(gr.Prefix).Append(":").Append(gr.MenuText).Append("\n");
                }
                return sb.ToString();
            }
        }
        [XmlIgnore]
        public List<string> Groups
        {
            get
            {
                // Collects each distinct path once, in first-seen order; reading schedule.Groups
                // also drops paths whose group no longer resolves.
                List<string> groups = new List<string>();
                foreach (var schedule in Schedules)
                {
                    foreach (string path in schedule.Groups)
                        if (!groups.Contains(path))
                            groups.Add(path);
                }
                return groups;
            }
        }
        [XmlIgnore]
        public int FileCount
        {
            get
            {
                int fileCount = 0;
                // Counts over distinct paths, so a group shared by two schedules adds its files
                // only once.
                foreach (string path in Groups)
                {
                    GroupItem gr = GroupItem.getGroup(path);
                    if (gr != null)
                        fileCount += gr.Files.Count;
                }
                return fileCount;
            }
        }

    }
}
