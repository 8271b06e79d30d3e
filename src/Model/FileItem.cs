/*
 * Represents one audio file in a group, serialized as a File element with Path, Length and Name
 * attributes. Setting the path derives the display name and flags the item invalid when nothing
 * exists at that path. The play state and the invalid state both drive one icon property, and the
 * invalid setter gives the alert icon priority over the playing icon.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using MaterialDesignThemes.Wpf;
using NAudio.Wave;

namespace EltaRo.Model
{
    [XmlRoot(ElementName ="File")]
    public class FileItem: ViewModelBase
    {
        public FileItem()
        {

        }

        public FileItem(string path, string description) 
        {
            Description = description;
            FilePath = path;
        }

        private string _filePath;
        private bool _isPlaying;        
        private bool _isInvalid;
        private string _description;
        private string _name;
        private PackIconKind _playStopIcon = PackIconKind.PlayCircleOutline;

        [XmlAttribute(AttributeName = "Path")]
        public string FilePath
        {
            get
            {
                // Each read re-checks the disk, so a file deleted after loading is flagged on a
                // later read. The getter only ever sets the flag and never clears it.
                if (!File.Exists(_filePath))
                {
                    IsInvalid = true;
                }
                return _filePath;
            }
            set
            {
                // The name is taken from the incoming value before it is stored; for example,
                // C:\audio\intro.mp3 gives intro.mp3.
                Name = Path.GetFileName(value);
                SetProperty(ref _filePath, value);
                IsInvalid = !File.Exists(value);
            }
        }

        [XmlIgnore]
        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                SetProperty(ref _isPlaying, value);
                // Chooses the icon from the play state alone. The alert icon is applied only by
                // the IsInvalid setter.
                PlayStopIcon = value ? PackIconKind.StopPlayCircle : PackIconKind.PlayCircleOutline;
            }
        }

        [XmlIgnore]
        public PackIconKind PlayStopIcon
        {
            get
            {
                return _playStopIcon;
            }
            set
            {
                SetProperty(ref _playStopIcon, value);
            }
        }

        [XmlIgnore]
        public bool IsInvalid { 
            get => _isInvalid;
            set
            {
                SetProperty(ref _isInvalid, value);
                // An invalid item shows the alert icon; otherwise the icon that matches the
                // current play state is restored.
                PlayStopIcon = value ? PackIconKind.AlertCircleOutline : IsPlaying ? PackIconKind.StopPlayCircle : PackIconKind.PlayCircleOutline;
            }
        }
        [XmlAttribute(AttributeName = "Length")]
        public string Description { get => _description; set => SetProperty(ref _description, value); }
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get => _name; set => SetProperty(ref _name, value); }

        /// <summary>
        /// Compares file names without extensions after lower-casing them; for example, B.wav
        /// against a.mp3 compares b with a, so a sorts first. It reads the raw fields, so no
        /// existence check runs and the invalid flag does not change.
        /// </summary>
        public int CompareTo(FileItem item) 
        {
            string name2 = Path.GetFileNameWithoutExtension(item._filePath).ToLower();
            string name1 = Path.GetFileNameWithoutExtension(_filePath).ToLower();
            return name1.CompareTo(name2);
        }
    }
}
