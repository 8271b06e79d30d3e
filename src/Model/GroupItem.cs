/*
 * Models a named playlist group of FileItem entries, serialized as a GroupItem element. Its Type
 * caps how many files it may hold and picks a prefix letter, and its Repeat picks a suffix letter.
 * AddFile, RemoveFile and validate mark the group dirty and raise FileCount notifications, while
 * Shuffle, Sort and Move reorder the list in place and do neither. A static collection holds the
 * loaded groups, and getGroup looks one up by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace EltaRo.Model
{
    [XmlRoot(ElementName = "GroupItem")]
    public class GroupItem: ViewModelBase
    {
        public GroupItem() 
        {
            _files = new List<FileItem>();
        }

        public GroupItem(GroupItem item) 
        {
            Copy(item);
        }

        public void Copy(GroupItem item) 
        {
            // Takes the source's list reference rather than copying it, so a later add or remove
            // on either group shows in both.
            Files = item._files;
            Name = item._name;
            MenuText = item._menu_text;
            IsSelected = item._isSelected;
            // Setting Type also recomputes Prefix, so the Prefix assignment that follows replaces
            // that derived value with the source's.
            Type = item._type;
            Repeat = item._repeat;
            Prefix = item._prefix;
        }
        public override string ToString()
        {
            // A name of Morning gives "Group - Morning", and a null or empty name gives just
            // "Group". The raw field is used here, not the trimmed Name.
            return "Group" + (_name == null || _name == "" ? "" : " - "+_name);
        }

        /// <summary>
        /// Indexed by Type. Entry 0 is empty, and the Type setter uses X instead for type 0.
        /// </summary>
        public static string[] PREFIX { get; } = { "", "H", "W", "M", "D", "B", "R", "A", "C", "E" };
        public static string[] FREE_PREFIX { get; } = { "F", "G", "I", "J", "K", "L", "N", "O", "P", "Q", "S", "T", "U", "V", "X", "Y", "Z" };

        /// <summary>
        /// Indexed by Repeat through Suffix, so a Repeat outside 0 to 13 makes reading Suffix
        /// throw.
        /// </summary>
        private static string[] SUFFIX { get; } = { "X", "H", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D" };

        /// <summary>
        /// Capacity by Type: for example, type 2 allows 7 files and type 4 allows 31, while 0 or
        /// any unlisted value allows 255.
        /// </summary>
        [XmlIgnore]public int MaxItems { get { switch (Type) 
                    { 
                        case 1: return 24;
                        case 2: return 7;
                        case 3: return 12;
                        case 4: return 31;
                        default: return 255;
                    } 
                } }
        [XmlIgnore] public int FileCount { get { return _files.Count; } }
        private string _name;
        private string _menu_text;
        private List<FileItem> _files = new List<FileItem>();
        private bool _isSelected;
        private int _type;
        private int _repeat;

        private bool _isDirty;

        private string _prefix;

        [XmlAttribute(AttributeName = "Name")]
        public string Name
        {
            get
            {
                // Returned trimmed, so getGroup matches against the trimmed form.
                if (_name == null) { return null; }
                return _name.Trim();
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }
        [XmlAttribute(AttributeName = "MenuText")]
        public string MenuText 
        { 
            get 
            {
                // Null reads as an empty string here, whereas Name stays null.
                if (_menu_text == null) { return ""; }
                    return _menu_text.Trim(); 
            } 
            set
            {
                SetProperty(ref _menu_text, value);
            } 
        }
        
        public List<FileItem> Files { 
            get { return _files; } 
            set 
            { 
                SetProperty(ref _files, value);
                // Replacing the list also refreshes FileCount, which has no setter of its own to
                // notify.
                OnPropertyChanged("FileCount");
            } 
        }
        [XmlAttribute(AttributeName = "Modified")]
        public bool IsDirty { get => _isDirty; set => SetProperty(ref _isDirty, value); }
        /// <summary>
        /// Derived from Repeat; for example, a Repeat of 1 gives H.
        /// </summary>
        [XmlAttribute(AttributeName = "Suffix")]
        public string Suffix { get { return SUFFIX[_repeat]; } }
        [XmlIgnore]
        public string Prefix { get => _prefix; set => SetProperty(ref _prefix, value); }

        [XmlAttribute(AttributeName = "Type")]
        public int Type { 
            get { return _type; } 
            set 
            { SetProperty(ref _type, value); 
                // Prefix follows Type: 0 gives X and 3 gives M. A Type above 9 or below 0 throws
                // here. Because Prefix is ignored by the serializer, it is rebuilt whenever Type
                // is set.
                if (value == 0) { Prefix = "X"; } else { Prefix = PREFIX[Type]; }
            } }
        [XmlAttribute(AttributeName = "Repeat")]
        public int Repeat { get => _repeat; set => SetProperty(ref _repeat, value); }
        [XmlIgnore] public bool CanAdd {
            get
            {
                // For example, a type 2 group that already holds 7 files cannot take another.
                return Files.Count < MaxItems;
            }
        }
        public void Shuffle() 
        {
            // Reorders in place without marking the group dirty or raising any notification.
            API.Utility.Shuffle(_files);
        }
        public void Sort()
        {
            // Order comes from FileItem.CompareTo, which compares lower-cased names without
            // extensions.
            _files.Sort((a,b)=> { return a.CompareTo(b); });
        }
        public void AddFile(FileItem item) { Files.Add(item); OnPropertyChanged("FileCount"); IsDirty = true; }
        public void RemoveFile(FileItem item) { Files.Remove(item); OnPropertyChanged("FileCount"); IsDirty = true; }
        /// <summary>
        /// First trims the list to MaxItems by dropping entries from the end, then drops entries
        /// whose path no longer exists. It returns true when anything was removed, so the caller
        /// knows the group changed.
        /// </summary>
        public bool validate()
        {
            bool saveFile = false;

            while (Files.Count > MaxItems){ Files.RemoveAt(FileCount-1); saveFile = true; }

            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // entry into position i.
            for (int i = 0; i < Files.Count;)
            {
                if (!System.IO.File.Exists(Files[i].FilePath)) { Files.RemoveAt(i); saveFile = true; }
                else { i++; }
            }
            if (saveFile) { IsDirty = true; OnPropertyChanged("FileCount"); }
            return saveFile;
        }
        [XmlAttribute(AttributeName ="Selected")]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        /// <summary>
        /// The entry is removed first, so newIndex is a position in the shortened list; for
        /// example, moving index 0 to 2 in [a,b,c,d] gives [b,c,a,d]. Out-of-range indices throw,
        /// and the group is not marked dirty.
        /// </summary>
        public void Move(int oldIndex, int newIndex) 
        {
            var file = Files[oldIndex];
            Files.RemoveAt(oldIndex);
            Files.Insert(newIndex, file);
        }

        [XmlIgnore] public static ObservableCollection<GroupItem> Groups { get { return _groups; } }
        /// <summary>
        /// Returns the first group whose trimmed Name equals name, or null when none matches.
        /// </summary>
        public static GroupItem getGroup(string name) { foreach (var group in Groups) { if (group.Name == name) { return group; } } return null; }
        private static ObservableCollection<GroupItem> _groups = new ObservableCollection<GroupItem>();
    }
}
