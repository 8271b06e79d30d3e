/*
 * Runs the main window of a WPF tool that keeps named groups of audio files, arranges them into
 * playlists of timed schedules, plays them through NAudio, and converts a playlist into files
 * written to a formatted removable drive. Groups and playlists are read from two XML files at
 * load, and each edit rewrites the whole file through updateGroup or updatePlaylist. Three
 * selections drive the view: activeGroup fills Files, activePlaylist fills Schedules, and
 * activeSchedule fills Sequence with copies of its groups. When a selection changes, its setter
 * clears the IsSelected flag of the item it replaces. One WaveOutEvent is shared by single-file
 * preview and schedule playback, so closeDevice runs before new playback, before a group is
 * renamed or deleted, and before conversion. Conversion runs on a BackgroundWorker: convertFiles
 * writes config text and raw audio into a release folder, then doCopyBackground formats the drive
 * and copies that folder onto it.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Serialization;

using EltaRo.API;
using EltaRo.Dialogs;
using EltaRo.Model;
using EltaRo.Wave;
using GroupItem = EltaRo.Model.GroupItem;

namespace EltaRo {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged {

        /// <summary>
        /// Single output device shared by file preview and schedule playback. It is created during
        /// loading, and its PlaybackStopped handler clears the playing flags.
        /// </summary>
        WaveOutEvent outputDevice;
        /// <summary>
        /// Stream under the current playback, kept so closeDevice can close it. For a preview it is
        /// the file opened by WaveFile.ReadWaveStream. For a schedule it is either the kept wave
        /// file or an in-memory copy of the joined audio.
        /// </summary>
        Stream audioFile;

        /// <summary>
        /// Both are cleared by OutputDevice_PlaybackStopped. PlayClicked and PlayScheduleClicked
        /// compare against them to decide whether a click starts or stops playback.
        /// </summary>
        FileItem playingItem; //Currently playing single item
        Schedule playingSchedule; //Currently playing sequence

        /*
         *  All vars for ui binding
         */

        public ObservableCollection<FileItem> Files { get; set; }

        /// <summary>
        /// Holds copies made with new GroupItem(group) of the active schedule's groups, in schedule
        /// order. Positions here mirror activeSchedule's group list, so a reorder can move both
        /// with the same indices.
        /// </summary>
        public ObservableCollection<GroupItem> Sequence { get; set; }
        /// <summary>
        /// Schedules of the active playlist, kept sorted by Schedule.CompareTo after each change.
        /// Its order can differ from activePlaylist.Schedules, which only ever gets appends.
        /// </summary>
        public ObservableCollection<Schedule> Schedules { get; set; }
        /// <summary>
        /// All playlists, written as one collection to App.PlayListXMLPath by updatePlaylist.
        /// </summary>
        public ObservableCollection<PlayList> PlayLists { get; set; }


        /// <summary>
        /// Removable drives that report IsReady, rebuilt by updateDrives at load and on each device
        /// change message.
        /// </summary>
        public ObservableCollection<DriveInfo> Drives { get; set; }

        /// <summary>
        /// Written only inside the three selection setters, or by setActiveSchedule for the
        /// schedule.
        /// </summary>
        private GroupItem _activeGroup;
        private Schedule _activeSchedule;
        private PlayList _activePlaylist;


        private DriveInfo _selectedDrive;
        public DriveInfo SelectedDrive {
            get => _selectedDrive;
            set {
                _selectedDrive = value;
                OnPropertyChanged("SelectedDrive");
                // CanStart follows the drive: true for any drive and false for null, so conversion
                // can't be started without a target.
                CanStart = value != null;
            }
        }

        /// <summary>
        /// With search shown, returns a new filtered collection instead of the shared
        /// GroupItem.Groups, so adding to or removing from that result never reaches the stored
        /// groups. With search hidden it returns the shared collection itself.
        /// </summary>
        public ObservableCollection<GroupItem> Groups {
            get {
                if (!ShowSearch)
                    return GroupItem.Groups;

                // The search text comes from the Tag of the VisibilityEx. Both sides are
                // lowercased, so typing 'mor' finds a group named 'Morning'.
                var search = _showSearch.Tag.ToString().ToLower();
                var result = new ObservableCollection<GroupItem>();
                foreach (GroupItem item in GroupItem.Groups) {
                    if (item.Name.ToLower().Contains(search))
                        result.Add(item);
                }
                return result;
            }
        }

        private bool _canStart = false;
        public bool CanStart {
            get => _canStart;
            set {
                _canStart = value;
                OnPropertyChanged("CanStart");
            }
        }

        private PackIconKind _playStopIcon = PackIconKind.Play;
        public PackIconKind PlayStopIcon {
            get { return _playStopIcon; }
            set {
                _playStopIcon = value;
                OnPropertyChanged("PlayStopIcon");
            }
        }
        /// <summary>
        /// Used as a bool in Groups, flipped with ~ in SearchGroupClicked, and its Tag carries the
        /// search text. Its setter raises no change, so SearchGroupClicked raises Groups instead.
        /// </summary>
        private VisibilityEx _showSearch = new VisibilityEx(PackIconKind.Close, PackIconKind.Magnify);
        public VisibilityEx ShowSearch {
            get => _showSearch;
            set => _showSearch = value;
        }
        /// <summary>
        /// The title properties are set by the selection setters, which add the selected name after
        /// a dash, for example 'Sequence - Morning', or leave the bare word when nothing is
        /// selected.
        /// </summary>
        private string _SequenceTitle;
        public string SequenceTitle {
            get { return _SequenceTitle; }
            set {
                _SequenceTitle = value;
                OnPropertyChanged("SequenceTitle");
            }
        }

        public string GroupsTitle => "Groups";

        private string _AudioTitle;
        public string AudioTitle {
            get { return _AudioTitle; }
            set {
                _AudioTitle = value;
                OnPropertyChanged("AudioTitle");
            }
        }

        /// <summary>
        /// Hidden for any group whose Type is not 0, and shown when no group is active, matching
        /// the guards in AudioShuffleClick and AudioSortClick. The activeGroup setter raises the
        /// change.
        /// </summary>
        public Visibility CanShuffle => (activeGroup != null && activeGroup.Type != 0) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Visible when there is no licence or it is expired. App.Licence is not observed, so
        /// loading and updateLicence raise this change by hand.
        /// </summary>
        public Visibility IsExpired => (App.Licence != null && !App.Licence.IsExpired) ? Visibility.Collapsed : Visibility.Visible;

        private string _CopyTitle;
        public string CopyTitle {
            get { return _CopyTitle; }
            set {
                _CopyTitle = value;
                OnPropertyChanged("CopyTitle");
            }
        }

        private string _ScheduleTitle;
        public string ScheduleTitle {
            get { return _ScheduleTitle; }
            set {
                _ScheduleTitle = value;
                OnPropertyChanged("ScheduleTitle");
            }
        }


        public MainWindow() {
            InitializeComponent();
            Files = new ObservableCollection<FileItem>();
            Sequence = new ObservableCollection<GroupItem>();
            Schedules = new ObservableCollection<Schedule>();
            PlayLists = new ObservableCollection<PlayList>();
            Drives = new ObservableCollection<DriveInfo>();

            // The window binds to itself, which is why each observable property here raises
            // PropertyChanged by its own name.
            DataContext = this;

            // The handler appends each message to LogHistory and then scrolls the log view. The
            // scroll goes through Dispatcher.Invoke so the handler can also be called from worker
            // threads.
            App.Logger = new App.DoLog((message) => {
                LogHistory = message;
                Dispatcher.Invoke(new Action(() => {
                    LogHistoryScrollViewer.ScrollToBottom();
                }));
            });
            PlayStopIcon = PackIconKind.Play;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) => loadAsync();

        /// <summary>
        /// With a stored group file, the shared device is created and both XML files are read
        /// inside LoadingDialog.doJob, and the second callback adds the results to the bound
        /// collections and restores the selections. Without that file, only the device and the
        /// drive list are set up and no playlists are read. The two locals sit outside the lambdas
        /// so the first callback can hand its results to the second.
        /// </summary>
        private void loadAsync() {
            ObservableCollection<GroupItem> groups = null;
            ObservableCollection<PlayList> playLists = null;

            if (File.Exists(App.GroupXMLPath)) {
                LoadingDialog.doJob(() => { //Load Group
                    outputDevice = new WaveOutEvent();
                    outputDevice.PlaybackStopped += OutputDevice_PlaybackStopped;

                    // Created here because each group keeps its files in a subfolder of DataPath.
                    Directory.CreateDirectory(App.DataPath);

                    groups = loadGroup();
                    playLists = loadPlaylist();
                }, () => {
                    if (groups != null) {
                        foreach (GroupItem groupItem in groups) {
                            groupItem.validate();

                            //So if there is mutiple group selected then last one get selected ie active one
                            if (groupItem.IsSelected)
                                activeGroup = groupItem;
                            GroupItem.Groups.Add(groupItem);
                        }
                    }

                    // Assigning null still runs the setter, which points group drops at the
                    // sequence panel and sets AudioTitle to plain 'Audio'. Without this, the drop
                    // target would stay unset when no group was stored as selected.
                    if (activeGroup == null)
                        activeGroup = null;

                    if (playLists != null) {
                        foreach (PlayList item in playLists) {
                            if (item.IsSelected)
                                activePlaylist = item;
                            PlayLists.Add(item);
                        }
                    }

                    updateDrives();
                    // IsExpired is computed from App.Licence, which raises no change of its own,
                    // so the view is told here to read it again.
                    OnPropertyChanged("IsExpired");
                });
                return;
            }

            // With no stored groups the device is still created, because every playback path uses
            // it without a null check.
            outputDevice = new WaveOutEvent();
            outputDevice.PlaybackStopped += OutputDevice_PlaybackStopped;
            updateDrives();
        }

        //Callback when music stoped
        private void OutputDevice_PlaybackStopped(object sender, StoppedEventArgs e) {
            // Clearing both flags and both references lets the next click on the same item start
            // playback again instead of being treated as a stop.
            if (playingItem != null)
                playingItem.IsPlaying = false;
            playingItem = null;

            if (playingSchedule != null)
                playingSchedule.IsPlaying = false;
            playingSchedule = null;
        }

        /*
            USB listner
        */
        private IntPtr windowHandle = IntPtr.Zero;

        /// <summary>
        /// The Windows device-change message and the two events in its wParam that are handled
        /// here; any other event leaves the drive list alone.
        /// </summary>
        private const int WmDeviceChange = 0x0219;
        private const int DbtDeviceArrival = 0x8000;
        private const int DbtDeviceRemoveComplete = 0x8004;

        /// <summary>
        /// The window handle exists only after source initialization, so the message hook and the
        /// USB notification registration happen here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            var hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (hwndSource != null) {
                windowHandle = hwndSource.Handle;
                hwndSource.AddHook(HwndHandler);
                UsbNotification.RegisterUsbDeviceNotification(windowHandle);
            }
        }

        private IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled) {
            if (msg == WmDeviceChange) {
                switch ((int)wparam) {
                    case DbtDeviceRemoveComplete:
                    case DbtDeviceArrival:
                        updateDrives();
                        break;
                }
            }

            // Leaving the message unhandled lets Windows and any other hooks still process it.
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Rebuilds the list, then keeps the current selection only while it is still ready.
        /// Example: with the selected stick unplugged and two others present, SelectedDrive becomes
        /// null and the user must choose; with one left, it is picked automatically.
        /// </summary>
        private void updateDrives() {
            Drives.Clear();
            foreach (var drive in DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Removable && x.IsReady)) {
                Drives.Add(drive);
            }
            if (SelectedDrive == null || !SelectedDrive.IsReady) {
                //if Single drive is present then auto select else clear drive
                if (Drives.Count == 1) {
                    SelectedDrive = Drives[0];
                } else {
                    SelectedDrive = null;
                }
            }
        }

        /*
         * AUDIO MANAGEMENT CODE
         */

        #region ADD_SHUFFLE_SORT_DELETE_FILE_CODE

        #region AUDIO_FILE_LIST_METHODS


        private void addZipArchive(string fileName) {
            // Extracts the archive into a working-directory folder named zip-temp, then adds the
            // extracted files in numeric order. The folder is cleared first so files from an
            // earlier extraction can't remain or collide. Any failure stops the whole import with
            // a status message. Files added before the failure stay in the group, but this call
            // does not write them to the group file.
            LoadingDialog.doJob(() => {
                try {
                    var isFileAdded = false;

                    var tempPath = "./zip-temp";
                    API.FileSystem.DeleteDirectory(tempPath);

                    DirectoryInfo dir = new DirectoryInfo(tempPath);

                    App.Loading.Status = "Unzipping : " + fileName;
                    Directory.CreateDirectory(dir.FullName);
                    ZipFile.ExtractToDirectory(fileName, dir.FullName);

                    var fileList = API.FileSystem.ListFiles(dir);
                    // Both names are compared by their first run of digits when both have one, so
                    // 'track2' comes before 'track10'. Otherwise the names are compared as
                    // strings. A digit run too long for int makes int.Parse throw, which ends the
                    // import through the catch below.
                    fileList.Sort((item1, item2) => {
                        string filename1 = Path.GetFileNameWithoutExtension(item1.FullName);
                        string filename2 = Path.GetFileNameWithoutExtension(item2.FullName);

                        // Extract the numeric portions of the file names
                        string numeric1 = Regex.Match(filename1, @"\d+").Value;
                        string numeric2 = Regex.Match(filename2, @"\d+").Value;

                        // Convert the numeric portions to integers
                        if (!string.IsNullOrEmpty(numeric1) && !string.IsNullOrEmpty(numeric2)) {
                            int num1 = int.Parse(numeric1);
                            int num2 = int.Parse(numeric2);

                            // Compare the integers
                            return num1.CompareTo(num2);
                        } else {
                            // If the numeric portions are not found in both file names, compare the file names as strings
                            return filename1.CompareTo(filename2);
                        }
                    });
                    // AddFile returns false once the group is full, so the remaining files are
                    // skipped instead of the whole archive being refused. The group file is
                    // rewritten only if at least one file was added.
                    foreach (FileInfo fileInfo in fileList) {
                        isFileAdded |= AddFile(fileInfo.FullName);
                    }
                    if (isFileAdded)
                        updateGroup();
                } catch (Exception) {
                    App.Loading.Status = "Unable to extract : " + fileName;
                }
            }, null);

        }

        private void AddZipArchiveClick(object sender, RoutedEventArgs e) {
            if (activeGroup == null) //Do nothing
                return;

            // Without a licence, the licence dialog opens instead. AddFile also depends on this
            // check, because it reads App.Licence.IsEncrypted.
            if(App.Licence == null) {
                LicenceClick(sender, e);
                return;
            }

            if (!activeGroup.CanAdd) { //each group can hold only MaxItems items
                AlertMoreFiles();
                return;
            }

            OpenFileDialog openFile = new OpenFileDialog {
                Filter = "Zip file | *.zip"
            };
            if (openFile.ShowDialog() == true) {
                addZipArchive(openFile.FileName);
            }
        }

        /// <summary>
        /// Copies one source file into the active group's folder and appends it to the group and
        /// the shown list. Callers must make sure activeGroup and App.Licence are set. Returns true
        /// only when a file was actually added; a full group, a path already in Files, or a copy
        /// that reports zero duration all give false.
        /// </summary>
        private bool AddFile(string file) {

            if (!activeGroup.CanAdd) { //each group can hold only MaxItems items
                return false;
            }

            var ext = Path.GetExtension(file);

            // The copy is stored as .enc when the source already is .enc or the licence is
            // encrypted, otherwise as .wav. Example: 'song.mp3' becomes 'song.wav' under an
            // unencrypted licence and 'song.enc' under an encrypted one.
            var fileName = Path.GetFileNameWithoutExtension(file) + ((ext.ToLower() == ".enc" || App.Licence.IsEncrypted) ? ".enc" : ".wav");

            // Paths are built with '/' separators; GroupEditClicked later splits off the file name
            // at the last '/'.
            var destPath = $"{App.DataPath}{activeGroup.Name}/{fileName}";
            // Duplicates are found by exact path against Files, which lists the active group's
            // items, so adding the same name again is skipped without copying.
            if (!FileExists(destPath)) {
                Directory.CreateDirectory(App.DataPath + activeGroup.Name);

                var duration = WaveFile.CopyWaveFile(Path.GetFullPath(file), destPath);
                // A zero duration is treated as a failed copy, and nothing is added.
                if (duration != TimeSpan.Zero) {
                    var item = new FileItem(destPath, duration.ToString(@"hh\:mm\:ss"));
                    activeGroup.AddFile(item);
                    // AddFile is called from LoadingDialog.doJob work, so the bound collection and
                    // the scroll are updated through the dispatcher.
                    Dispatcher.Invoke(new Action(() => {
                        Files.Add(item);
                        FilesScrollViewer.ScrollToEnd();
                    }));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows and logs the limit using the group's MaxItems. No closing handler is passed
        /// because no answer is needed.
        /// </summary>
        private void AlertMoreFiles() {
            var msg = "You can't add more then " + activeGroup.MaxItems + " items in this group";
            MessageBoxEx.Show(msg, null);
            App.Log(msg);
        }
        /// <summary>
        /// Only Type 0 groups can be shuffled. Other types pick files by index in PreparePlayList
        /// (hour, weekday, month and so on), so reordering them would change which file plays.
        /// After the group is reordered, Files is refilled from it and the group file is saved.
        /// </summary>
        private void AudioShuffleClick(object sender, RoutedEventArgs e) {
            if (activeGroup == null || activeGroup.Type != 0)
                return;

            activeGroup.Shuffle();
            Files.Clear();
            activeGroup.Files.ForEach(Files.Add);
            updateGroup();
        }

        /// <summary>
        /// Follows the same rules as shuffle; GroupItem.Sort decides the order.
        /// </summary>
        private void AudioSortClick(object sender, RoutedEventArgs e) {
            if (activeGroup == null || activeGroup.Type != 0)
                return;

            activeGroup.Sort();
            Files.Clear();
            activeGroup.Files.ForEach(Files.Add);
            updateGroup();
        }

        private void AudioAddClick(object sender, RoutedEventArgs e) {
            if (activeGroup == null)
                return;

            if (App.Licence == null) {
                LicenceClick(sender, e);
                return;
            }

            if (!activeGroup.CanAdd) { //each group can hold only MaxItems items
                AlertMoreFiles();
                return;
            }
            OpenFileDialog openFile = new OpenFileDialog {
                Filter = "Audio files | " + App.FileFormats,
                Multiselect = true
            };
            if (openFile.ShowDialog() == true) {
                // Each selected file goes through AddFile, which stops adding once the group is
                // full. The group file is saved only if something was added.
                LoadingDialog.doJob(() => {
                    bool isFileAdded = false;
                    foreach(string file in openFile.FileNames) {
                        isFileAdded |= AddFile(file);
                    }

                    if (isFileAdded)
                        updateGroup();
                }, () => { });
            }
        }

        /// <summary>
        /// Acts only after the user confirms. The group is changed and saved only when the item was
        /// found in Files; otherwise the failure is just logged.
        /// </summary>
        private void AudioDeleteClick(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            FileItem item = button.DataContext as FileItem;

            MessageBoxEx.Show("Are you sure? Do you want to delete?", (object sndr, DialogClosingEventArgs eventArgs) => {
                if (!Equals(eventArgs.Parameter, true))
                    return;

                App.Log("Removing:" + item.FilePath);

                if (Files.Remove(item)) {
                    activeGroup.RemoveFile(item);
                    updateGroup();
                } else {
                    App.Log("Unable to remove: " + item.FilePath);
                }
            });
        }


        /// <summary>
        /// Checks only the items currently listed, which belong to the active group; this method
        /// does not look at the disk.
        /// </summary>
        private bool FileExists(string path) {
            foreach (FileItem item in Files) {
                if (item.FilePath.Equals(path))
                    return true;
            }
            return false;
        }

        #endregion
        #endregion

        /*
        This region handles all the group management
        there is ui rearanging, 
        storing user config in xml store
        */

        #region GROUP-SELECTION-AND-UI-REARANGING

        public GroupItem activeGroup {
            get => _activeGroup;
            set {
                // Any selection, even of the same group, resets the drag targets: group drops go
                // to the sequence panel, and ScheduledItems stops accepting them. Removing the
                // handler before adding it keeps Group_Drop from being subscribed twice.
                // Group_PreviewMouseLeftButtonDown swaps the targets back for reordering.
                ScheduledItems.Drop -= Group_Drop;
                ScheduledItems.AllowDrop = false;
                SequenceScrollViewer.Drop -= Group_Drop;
                SequenceScrollViewer.Drop += Group_Drop;
                SequenceScrollViewer.AllowDrop = true;

                // The title is refreshed before the same-value check, so it updates even when the
                // same group is chosen again.
                AudioTitle = "Audio" + ((value == null) ? "" : " - " + value.Name);
                if (_activeGroup == value) // If same selected dont refresh view
                    return;

                if (_activeGroup != null && _activeGroup != value)
                    _activeGroup.IsSelected = false;

                // Files are gathered into a local list in the first callback and moved into the
                // bound Files in the second, so the bound collection is refilled in one place.
                List<FileItem> items = new List<FileItem>();
                LoadingDialog.doJob(() => {
                    if (_activeGroup == value)  //if somehow continueus clicking
                        return;

                    _activeGroup = value;
                    OnPropertyChanged("CanShuffle"); //if changed from process to audio then update ui
                    // Switching groups stops any playback; the playing flags are then cleared by
                    // OutputDevice_PlaybackStopped.
                    outputDevice?.Stop();

                    if (value == null)
                        return; //no need to proceed

                    _activeGroup.IsSelected = true;
                    foreach (FileItem item in _activeGroup.Files) {
                        if (item != null)
                        {
                            try {
                                items.Add(item);
                            } catch (Exception e) {
                                LogHistory += e.Message;
                            }
                        }
                    }
                }, () => {
                    Files.Clear();
                    items.ForEach(Files.Add);
                });

            }
        }

        #region group-load-save-methods

        /// <summary>
        /// Any read or parse failure, including a missing file, is logged and gives an empty
        /// collection instead of throwing.
        /// </summary>
        private ObservableCollection<GroupItem> loadGroup() {
            try {
                var serializer = new XmlSerializer(typeof(ObservableCollection<GroupItem>));
                using (var st = new StreamReader(App.GroupXMLPath)) {
                    return (ObservableCollection<GroupItem>)serializer.Deserialize(st);
                }
            } catch (Exception ex) {
                App.Log(ex);
                return new ObservableCollection<GroupItem>();
            }
        }

        /// <summary>
        /// Rewrites the whole group file from GroupItem.Groups. Every change to groups or to their
        /// file lists has to call this, or the change is not stored. Write failures are only
        /// logged.
        /// </summary>
        private void updateGroup() {
            var serializer = new XmlSerializer(typeof(ObservableCollection<GroupItem>));
            try {
                using (var stm = new StreamWriter(App.GroupXMLPath)) {
                    serializer.Serialize(stm, GroupItem.Groups);
                }
            } catch (Exception e) {
                App.Log(e);
            }
        }

        /// <summary>
        /// Names are compared exactly and with case, so 'Bell' and 'bell' count as different
        /// groups. The group itself is skipped, so a name left unchanged during editing still
        /// passes.
        /// </summary>
        private bool isValid(GroupItem groupItem) {
            foreach (GroupItem item in GroupItem.Groups) {
                if (item != groupItem && item.Name == groupItem.Name)
                    return false;
            }
            // Rejects a name already used by another group, and a name that is missing, empty or
            // only spaces.
            return !string.IsNullOrWhiteSpace(groupItem.Name);
        }

        #endregion

        #region UI_BUTTON_CLICKS
        private void SearchGroupClicked(object sender, RoutedEventArgs e) {
            // Toggling search switches Groups between the full list and the filtered list, so
            // Groups is raised again for the view to read it.
            ShowSearch = ~ShowSearch;
            OnPropertyChanged("Groups");
        }

        private void AddGroupClicked(object sender, RoutedEventArgs e) {//Add new Group
            var groupItem = new GroupItem();


            // The dialog edits a fresh GroupItem. An invalid name cancels the closing, so the
            // dialog stays open for correction. On success, the folder is created before the group
            // is listed, the new group becomes active, and the group file is saved.
            DialogHost.Show(new EditGroup() { DataContext = groupItem },
            (object sndr, DialogClosingEventArgs eventArgs) => {

                if (!Equals(eventArgs.Parameter, true))
                    return;

                if (isValid(groupItem)) {
                    Directory.CreateDirectory(App.DataPath + groupItem.Name); //Create Directory for the group
                    GroupItem.Groups.Add(groupItem);
                    App.Log("Add Group: " + groupItem.Name);
                    activeGroup = groupItem; //Active group set to last(Newly added one)
                    updateGroup();
                    Dispatcher.Invoke(new Action(() => { GroupsScrollViewer.ScrollToEnd(); }));
                } else {
                    eventArgs.Cancel();
                }
            });
        }

        //Update Grou name or Prefix
        private void GroupEditClicked(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            var groupItem = button.DataContext as GroupItem;
            // The dialog binds straight to the live group, so its name changes as the user types.
            // The old name and folder are captured first for the cancel path and for the folder
            // move.
            var oldName = groupItem.Name;
            var oldPath = App.DataPath + groupItem.Name;
            DialogHost.Show(new EditGroup() { DataContext = groupItem },
            (object sndr, DialogClosingEventArgs eventArgs) => {

                // A cancel puts the old name back, as the folder, files and schedules keep it.
                if (!Equals(eventArgs.Parameter, true)) {
                    groupItem.Name = oldName;
                    return;
                }


                if (isValid(groupItem)) {
                    var newPath = App.DataPath + groupItem.Name;
                    // Files and schedules are touched only when the folder path really changes; an
                    // edit that keeps the name just saves both files.
                    if (!oldPath.Equals(newPath)) {
                        // A previewed file stays open until the device is closed.
                        closeDevice();
                        Directory.Move(oldPath, newPath);
                        foreach (FileItem file in groupItem.Files) {
                            //Getting last index of / and creating file name
                            //New path + / + file name
                            var fileName = file.FilePath.Substring(file.FilePath.LastIndexOf("/"));
                            // Example: '<DataPath>Old/a.wav' keeps '/a.wav' and becomes
                            // '<DataPath>New/a.wav', because the kept part starts at the slash.
                            file.FilePath = newPath + fileName;
                        }
                        //Changing Older name with new name
                        foreach (PlayList item in PlayLists) {
                            foreach (Schedule schedule in item.Schedules) {
                                schedule.UpdateGroup(oldName, groupItem.Name);
                                // Sequence shows copies of groups, so for the active schedule it
                                // is rebuilt to show the new name.
                                if (schedule == activeSchedule) {
                                    setActiveSchedule(schedule);
                                }
                            }
                        }
                    }
                    App.Log("Edit Group:" + groupItem.Name);
                    updateGroup();
                    // Both files are saved because schedules in playlists refer to groups by name.
                    updatePlaylist();
                } else {
                    eventArgs.Cancel();
                }
            });
        }

        //Delete Group
        private void GroupDeleteClicked(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            GroupItem groupItem = button.DataContext as GroupItem;

            //can't delete default group
            if (groupItem.Name.Trim() == "")
                return;

            //Need to check the group is added in any play list so, if group get deleted then play list also wil be changed
            var depends = new List<string>();
            foreach (PlayList playList in PlayLists) {
                if (playList.Groups.Contains(groupItem.Name)) {
                    depends.Add(playList.Name);
                }
            }

            // The warning names every playlist that uses the group, joined with commas, before
            // asking to confirm.
            MessageBoxEx.Show((depends.Count > 0 ? (groupItem.Name + " added in " + string.Join(", ", depends) + " play list(s), ") : "") + "Are you sure? Do you want to delete? And all associated files also get deleted?", (object sndr, DialogClosingEventArgs eventArgs) => {

                if (!Equals(eventArgs.Parameter, true))
                    return;

                // The index is taken before removal so the selection can move to the group that
                // slides into the same place. Example: deleting the last of three groups leaves
                // index 2, which is clamped to 1, the new last group.
                int index = GroupItem.Groups.IndexOf(groupItem);
                App.Log("Delete Group: " + groupItem.Name);
                GroupItem.Groups.Remove(groupItem);
                // A previewed file stays open until the device is closed.
                closeDevice();
                if (Directory.Exists(App.DataPath + groupItem.Name)) //file may not created
                    Directory.Delete(App.DataPath + groupItem.Name, true);
                if (GroupItem.Groups.Count == 0) { //no need to change next
                    Files?.Clear();
                    activeGroup = null;
                } else {
                    //-1 if last item
                    if (index >= GroupItem.Groups.Count)
                        index = GroupItem.Groups.Count - 1;

                    activeGroup = GroupItem.Groups.ElementAt(index);
                }

                // The playlist file is saved and the schedule view refreshed only when a playlist
                // used the group. setActiveSchedule rebuilds Sequence against the updated group
                // list.
                if (depends.Count > 0) {
                    updatePlaylist();

                    //refresh playlist
                    if (activePlaylist != null) {
                        if (activeSchedule != null) {
                            setActiveSchedule(activeSchedule);
                        } else {
                            // With no schedule chosen, the first schedule of the active playlist
                            // is selected, or null when it has none.
                            activeSchedule = activePlaylist.Schedules.FirstOrDefault();
                        }
                    }
                }
                this.updateGroup();
            });

        }
        private void GroupSelected(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            // Selecting through the setter stops playback and reloads Files.
            this.activeGroup = button.DataContext as GroupItem;
        }
        #endregion
        #endregion

        /*
        This Section handles all audio playback features like play audio file in group, play sequence
        even when clicked and its already playing then its will stop playback
        */

        #region AUDIO_PLAYBACK_METHODS

        private void closeDevice() {
            // Stops output and closes the playing stream so its file is no longer held, then
            // clears the single-item flag. playingSchedule is left to
            // OutputDevice_PlaybackStopped.
            outputDevice?.Stop();
            if (audioFile != null) {
                audioFile.Close();
                audioFile = null;
            }
            if (playingItem != null) {
                playingItem.IsPlaying = false;
                playingItem = null;
            }
        }

        private void PlayScheduleClicked(object sender, RoutedEventArgs ev) {
            var button = sender as Button;
            var currentPlay = button.DataContext as Schedule;
            // startPlay is worked out before closeDevice runs, so clicking the schedule that is
            // playing, or one with no groups, only stops the current output.
            bool startPlay = currentPlay.Groups.Count > 0 && // if there is nothing selected
                playingSchedule != currentPlay; // if same is playing, to stop
            closeDevice();

            if (!startPlay)
                return;

            // PreparePlayList runs inside doJob and updates App.Loading.Status while it loads and
            // starts playback.
            LoadingDialog.doJob(() => {
                if (playingSchedule != null)
                    playingSchedule.IsPlaying = false;
                PreparePlayList(currentPlay);
            }, null);

        }


        /// <summary>
        /// Adds the .wav form of the path when that file exists, else the .enc form, else nothing,
        /// so a missing part is skipped silently.
        /// </summary>
        void addPath(List<string> playList, string path) {
            if (System.IO.File.Exists(path + ".wav")) {
                playList.Add(path + ".wav");
            } else if (System.IO.File.Exists(path + ".enc")) {
                playList.Add(path + ".enc");
            }
        }

        /// <summary>
        /// Reads this month's text file, named by the yyMM form of today's date. Each line is cut
        /// by Utility.SplitInParts(line, 2), and a line whose first part equals today's two-digit
        /// day adds up to six paths. Each path is built from the group folder, a fixed prefix and
        /// the number parsed from one of the following parts. int.Parse drops leading zeros: a part
        /// '07' gives '&lt;folder&gt;/AY7', then addPath tries AY7.wav and AY7.enc. If the month
        /// has no file, nothing is added.
        /// </summary>
        private void PlayPanchangam(List<string> playList, GroupItem group) {

            DateTime date = DateTime.Now;
            string filename = App.PanjangamPath + date.ToString("yyMM") + ".txt";

            if (File.Exists(filename)) {
                string[] lines = File.ReadAllLines(filename);
                var basePath = App.DataPath + group.Name + "/";
                foreach (string line in lines) {
                    var match = Utility.SplitInParts(line, 2).ToArray();
                    if (date.ToString("dd").Equals(match[0])) {
                        addPath(playList, basePath + "AY" + (int.Parse(match[1])));
                        addPath(playList, basePath + "AM" + (int.Parse(match[2])));
                        addPath(playList, basePath + "AD" + (int.Parse(match[3])));
                        addPath(playList, basePath + "AW" + (int.Parse(match[4])));
                        addPath(playList, basePath + "AT" + (int.Parse(match[5])));
                        addPath(playList, basePath + "AS" + (int.Parse(match[6])));
                    }
                }
            }
        }

        #region AUTO-PLAY

        /// <summary>
        /// Builds the list of file paths for a schedule in its group order, joins them into one
        /// wave stream and starts playback on the shared device. For each group, the suffix may set
        /// a random index or an hour-based repeat count, and the type may then override the index.
        /// A group with no files is logged and skipped, and an index past the group's file count
        /// adds nothing.
        /// </summary>
        private void PreparePlayList(Schedule currentPlay) {
            playingSchedule = currentPlay;
            var playList = new List<string>();

            foreach (var groupName in playingSchedule.Groups) {
                var group = GroupItem.getGroup(groupName);
                /*
                 * Suffix X picks a random file
                 * Suffix H repeats the file by the hour (1-12)
                 * Type 7 is panchangam, we need to calculate
                 */
                if (group.FileCount == 0) {
                    App.Log($"There is no files added in the {group.Name} group");
                    continue;
                }

                var fileIndex = 0;
                var today = DateTime.Now;
                var repeatCount = 1;

                switch (group.Suffix) {
                    case "X":
                        // Picks 0 to FileCount-1. Types 1 to 6 below set their own index and
                        // replace this one.
                        fileIndex = new Random().Next(0, group.FileCount);
                        break;
                    case "H":
                        // Strikes by the 12-hour clock of the schedule time: hour 0 or 12 gives
                        // 12, hour 15 gives 3, and hour 9 gives 9.
                        repeatCount = (playingSchedule.Time.Hour % 12 == 0) ? 12 : (playingSchedule.Time.Hour % 12);
                        break;
                    // Every digit suffix leaves the count at one.
                    case "1": repeatCount = 1; break;
                    case "2": repeatCount = 1; break;
                    case "3": repeatCount = 1; break;
                    case "4": repeatCount = 1; break;
                    case "5": repeatCount = 1; break;
                    case "6": repeatCount = 1; break;
                    case "7": repeatCount = 1; break;
                    case "8": repeatCount = 1; break;
                    case "9": repeatCount = 1; break;
                    default: break;
                }

                switch (group.Type) {
                    case 1: // hours
                        // The schedule hour, 0 to 23, is the index, so the group needs a file for
                        // each hour it is scheduled at. With 12 files, a 15:00 schedule plays
                        // nothing from this group.
                        fileIndex = playingSchedule.Time.Hour;
                        break;
                    case 2: // week day
                        // DayOfWeek counts from Sunday as 0, so Sunday plays the first file and
                        // Saturday the seventh.
                        fileIndex = (int)today.DayOfWeek;
                        break;
                    case 3: // month
                        // Months and days are shifted to start at zero: March uses index 2, and
                        // the 31st uses index 30.
                        fileIndex = today.Month - 1;
                        break;
                    case 4: // day of month
                        fileIndex = today.Day - 1;
                        break;
                    case 5: // toll
                        fileIndex = 0;
                        // Toll always uses the first file, repeated by the same 12-hour rule as
                        // suffix H.
                        repeatCount = (playingSchedule.Time.Hour % 12 == 0) ? 12 : (playingSchedule.Time.Hour % 12);
                        break;
                    case 6: // bell
                        fileIndex = 0;
                        break;
                    case 7: // panchangam
                        // Panchangam adds its own paths and skips the common add below.
                        PlayPanchangam(playList, group);
                        continue;
                }

                if (group.FileCount > fileIndex) {
                    var element = group.Files[fileIndex];
                    // The repeat count is consumed here: a count of 3 adds the same path three
                    // times in a row.
                    while (repeatCount-- > 0)
                        playList.Add(element.FilePath);
                }
            }

            App.Loading.Status = "Loading..";

            // With KeepWave set, the joined audio is written under App.RootPath, with ':' and
            // spaces turned into '_'. Example: playlist 'Main' and schedule 'Morning 6:00' give
            // 'Main_Morning_6_00.wav'. Otherwise the audio is joined in memory.
            if (Properties.Settings.Default.KeepWave) {
                var file = (App.RootPath + (activePlaylist.Name + "_" + playingSchedule.Name).Replace(":", "_").Replace(" ", "_")) + ".wav";
                WaveFile.Concatenate(file, playList);
                audioFile = WaveFile.ReadWaveStream(file);
            } else {
                var memStream = new MemoryStream();
                WaveFile.Concatenate(memStream, playList);
                // ToArray copies the joined bytes into a new stream. That stream is rewound before
                // the reader parses its header.
                audioFile = new MemoryStream(memStream.ToArray());
                audioFile.Seek(0, SeekOrigin.Begin);
            }

            // The device plays from this reader, while audioFile keeps the stream under it for
            // closeDevice.
            var waveStream = new WaveFileReader(audioFile);
            App.Loading.Status = "Playing..";

            outputDevice.Init(waveStream);
            outputDevice.Play();

            playingSchedule.IsPlaying = true;
        }

        #endregion

        //Play single audio
        private void PlayClicked(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            FileItem currentPlay = button.DataContext as FileItem;
            // Worked out before closeDevice, which clears playingItem. Clicking the item that is
            // playing stops it; clicking any other item stops the current one and starts the new
            // one.
            bool startPlay = currentPlay != playingItem;
            closeDevice(); //We don't know user double clicked or clicked play button so wee need to stop

            if (startPlay == false) //single audio playback
                return;

            LoadingDialog.doJob(() => { // Load in seperate thread then use ui thread and play
                if (playingItem != null)
                    playingItem.IsPlaying = false;

                if (currentPlay.IsInvalid) //if file is not exits then should not play
                    return;

                try {
                    App.Loading.Status = "Loading..";

                    // Init Player
                    audioFile?.Close();
                    audioFile = WaveFile.ReadWaveStream(currentPlay.FilePath);
                    var waveStream = new WaveFileReader(audioFile);
                    App.Loading.Status = "Playing..";

                    outputDevice.Init(waveStream);
                    outputDevice.Play();

                    // playingItem is set only after Play succeeds. On any failure it is left null,
                    // so the next click tries again.
                    playingItem = currentPlay;
                    playingItem.IsPlaying = true;
                } catch (Exception ex) {
                    playingItem = null;
                    App.Log(ex);
                }
            }, null);
        }
        #endregion

        /* 
        Windows Handle
        this section handles window min resiza etc
        */

        #region WINDOW_TITLE_METHODS
        private void TitleText_MouseUp(object sender, MouseButtonEventArgs e) {
            // A double click on the title (ClickCount above 1) toggles between normal and
            // maximized when the button is released.
            if (e.ClickCount > 1 && e.LeftButton == MouseButtonState.Released) {
                resizeWindow();
            }
        }
        private void TitleText_MouseDown(object sender, MouseButtonEventArgs e) {
            // Holding the left button on the title drags the window.
            if (e.LeftButton == MouseButtonState.Pressed) {
                DragMove();
            }
        }

        private void WindowCloseClick(object sender, RoutedEventArgs e) => Close();

        private void resizeWindow() {
            // Toggles maximize, and the next line swaps the button icon to match the new state.
            WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
            MaximizeIcon.Kind = WindowState == WindowState.Maximized ? PackIconKind.WindowRestore : PackIconKind.WindowMaximize;
        }
        private void WindowResizeClick(object sender, RoutedEventArgs e) => resizeWindow();

        private void WindowMinimizeClick(object sender, RoutedEventArgs e) => WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
        #endregion

        /*
         Draggin and drop handle code
         To drag features like DoDrapDrop is used like mouse left button down , on textbox etc
         drop code is present at last   
        */

        #region DRAG_N_DROP_CODE

        private void GroupText_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var element = sender as FrameworkElement;
            // A press on a group both selects it and starts a Copy drag. Group_Drop uses the Copy
            // effect to tell adding a group apart from reordering.
            var group = this.activeGroup = element?.DataContext as GroupItem;
            if (group != null)
                DragDrop.DoDragDrop(element, group, DragDropEffects.Copy);
        }

        private void GroupButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Does the same as the text handler, for the group's button.
            var button = sender as Button;
            var group = this.activeGroup = button?.DataContext as GroupItem;
            DragDrop.DoDragDrop(button, group, DragDropEffects.Copy);
        }

        #region WINDOW-PLAYLIST-RELATED

        /// <summary>
        /// Reports whether the active playlist already uses a different group with the same
        /// non-zero Type in any of its schedules, and gives that group through outItem. Type 0
        /// groups never conflict. Example: dropping a Type 2 group while another Type 2 group sits
        /// in any schedule returns true. Expects activePlaylist to be set, which Group_Drop checks
        /// first.
        /// </summary>
        private bool hasPrefix(GroupItem item, out GroupItem outItem) {
            outItem = null;
            if (item.Type == 0)
                return false;
            foreach (Schedule schedule in activePlaylist.Schedules) {
                foreach (var grp in schedule.Groups) {
                    outItem = GroupItem.getGroup(grp);
                    if (item.Name != grp && outItem != null && outItem.Type == item.Type)
                        return true;
                }
            }
            return false;
        }

        private void PlayListGroupDeleteClicked(object sender, RoutedEventArgs e) {
            // The button's DataContext is the copy shown in Sequence. The copy is removed from the
            // view, the schedule drops the group by name, and the playlist file is saved.
            var grp = (sender as Button).DataContext as GroupItem;
            Sequence?.Remove(grp);
            activeSchedule.RemoveGroup(grp.Name);
            updatePlaylist();
        }

        #endregion

        #region SCHEDULE-RELATED

        public Schedule activeSchedule {
            get => _activeSchedule;
            set {
                SequenceTitle = "Sequence" + ((value == null) ? "" : " - " + value.Name);

                // The old schedule loses its selected flag before the same-value check, the same
                // way the other selection setters work.
                if (_activeSchedule != null && _activeSchedule != value)
                    _activeSchedule.IsSelected = false;

                if (_activeSchedule == value) //if already selected,  no need proceed
                    return;

                // A different schedule is loaded into Sequence through setActiveSchedule, which
                // other code also calls directly to refresh the current one.
                setActiveSchedule(value);
            }
        }

        /// <summary>
        /// Unlike the setter, this always rebuilds Sequence, even for the schedule already active,
        /// which is why group renames and deletions call it. Empty names and names with no matching
        /// group are skipped, and each shown entry is a copy of the stored group.
        /// </summary>
        private void setActiveSchedule(Schedule value) {
            _activeSchedule = value;
            Sequence.Clear();

            if (value == null)
                return;

            _activeSchedule.IsSelected = true;

            foreach (string grp in _activeSchedule.Groups) {
                if (grp != null && grp != "") {
                    var group = GroupItem.getGroup(grp);
                    if (group != null)
                        Sequence.Add(new GroupItem(group));
                }
            }
        }

        /// <summary>
        /// Handles both new and copied schedules. A valid schedule is added to the sorted view,
        /// appended to the playlist's own list, selected and saved. An invalid one cancels the
        /// closing so the dialog stays open, and cancelling the dialog leaves the playlist
        /// unchanged.
        /// </summary>
        private void newSchedule(Schedule item) {
            DialogHost.Show(new EditSchedule() { DataContext = item },
            (object sndr, DialogClosingEventArgs eventArgs) => {
                if (!Equals(eventArgs.Parameter, true))
                    return;

                if (item.isValid()) {
                    Schedules.Add(item);
                    // Only the bound view is sorted; the playlist's stored list keeps insertion
                    // order.
                    Utility.Sort(Schedules, (Schedule a, Schedule b) => a.CompareTo(b));
                    activePlaylist.Schedules.Add(item);
                    App.Log("New Schedule: " + item.Name);
                    activeSchedule = item;
                    updatePlaylist();
                } else {
                    eventArgs.Cancel();
                }
            });
        }
        private void AddScheduleClicked(object sender, RoutedEventArgs e) {
            // Schedules belong to a playlist, so nothing happens without one.
            if (activePlaylist != null)
                newSchedule(new Schedule());
        }

        private void ScheduleEditClicked(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            // The clicked schedule is selected first and edited in place, so a valid edit needs
            // only a re-sort and a save.
            var item = activeSchedule = button?.DataContext as Schedule;
            DialogHost.Show(new EditSchedule() { DataContext = item },
            (object sndr, DialogClosingEventArgs eventArgs) => {
                if (!Equals(eventArgs.Parameter, true))
                    return;

                if (item.isValid()) {
                    Utility.Sort(Schedules, (Schedule a, Schedule b) => a.CompareTo(b));
                    App.Log("Edit Schedule: " + item.Name);
                    updatePlaylist();
                } else {
                    eventArgs.Cancel();
                }
            });
        }
        private void ScheduleCopyClicked(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            // Selects the source first, then opens the new-schedule dialog on a copy made by the
            // Schedule copy constructor. The copy goes through the same validation as a new
            // schedule.
            var item = activeSchedule = button?.DataContext as Schedule;
            newSchedule(new Schedule(item));
        }

        private void ScheduleSelectClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            activeSchedule = button?.DataContext as Schedule;
        }

        private void ScheduleDeleteClicked(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            var item = activeSchedule = button?.DataContext as Schedule;
            MessageBoxEx.Show("Are you sure? Do you want to delete?", (object sndr, DialogClosingEventArgs eventArgs) => {
                if (!Equals(eventArgs.Parameter, true))
                    return;

                // The index is read from the sorted view before removal, so the selection moves to
                // the schedule that now sits there, clamped to the last one. Deleting the only
                // schedule clears Sequence and the selection.
                int index = Schedules.IndexOf(item);
                App.Log("Delete Schedule: " + item.Name);
                Schedules.Remove(item);
                activePlaylist.Schedules.Remove(item);
                if (Schedules.Count == 0) { //no need to change next
                    Sequence?.Clear();
                    activeSchedule = null;
                } else {
                    //-1 if last item
                    if (index >= Schedules.Count)
                        index = Schedules.Count - 1;

                    activeSchedule = Schedules.ElementAt(index);
                }
                updatePlaylist();
            });
        }

        #endregion

        #region PLAY-LIST

        public PlayList activePlaylist {
            get => _activePlaylist;
            set {
                // Both titles are refreshed even when the same playlist is chosen again, which
                // lets EditPlaylistClick show a renamed playlist.
                CopyTitle = "Convert & Copy" + ((value == null) ? "" : " - " + value.Name);
                ScheduleTitle = "Schedule" + ((value == null) ? "" : " - " + value.Name);

                if (_activePlaylist != null && _activePlaylist != value)
                    _activePlaylist.IsSelected = false;

                if (_activePlaylist == value) //if already selected,  no need proceed
                    return;

                _activePlaylist = value;

                // Clearing the playlist clears the schedule selection and, through
                // setActiveSchedule, Sequence as well.
                if (value == null) {
                    activeSchedule = null;
                    return;
                }

                _activePlaylist.IsSelected = true;

                // Schedules is reloaded from the playlist. If several schedules are flagged as
                // selected, the last one wins; if none is flagged, the schedule selection and
                // Sequence are emptied.
                Schedules.Clear();
                var isSelected = false;
                foreach (Schedule item in _activePlaylist.Schedules) {
                    Schedules.Add(item);
                    if (item.IsSelected) {
                        activeSchedule = item;
                        isSelected = true;
                    }
                }

                //nothing selected, clear the sequence
                if (!isSelected) {
                    activeSchedule = null;
                    Sequence.Clear();
                }

                // Sorted after loading, so the view follows Schedule.CompareTo whatever the stored
                // order is.
                Utility.Sort(Schedules, (Schedule a, Schedule b) => a.CompareTo(b));
            }
        }

        /// <summary>
        /// Recovers the same way as loadGroup: a missing or unreadable file gives an empty list.
        /// </summary>
        private ObservableCollection<PlayList> loadPlaylist() {
            var serializer = new XmlSerializer(typeof(ObservableCollection<PlayList>));
            try {
                using (var st = new StreamReader(App.PlayListXMLPath)) {
                    return (ObservableCollection<PlayList>)serializer.Deserialize(st);
                }
            } catch (Exception ex) {
                App.Log(ex);
                return new ObservableCollection<PlayList>();
            }
        }

        /// <summary>
        /// Rewrites the whole playlist file. Playlists, their schedules and the group names in them
        /// are saved together, so any edit to them calls this.
        /// </summary>
        private void updatePlaylist() {
            var serializer = new XmlSerializer(typeof(ObservableCollection<PlayList>));
            try {
                using (var stm = new StreamWriter(App.PlayListXMLPath)) {
                    serializer.Serialize(stm, PlayLists);
                }
            } catch (Exception e) {
                App.Log(e);
            }
        }

        /// <summary>
        /// Exact, case-sensitive name check against the other playlists; blank names are rejected
        /// too.
        /// </summary>
        private bool isValid(PlayList playList) {
            foreach (PlayList item in PlayLists) {
                if (item != playList && item.Name == playList.Name)
                    return false;
            }
            return !string.IsNullOrWhiteSpace(playList.Name);
        }

        #endregion

        #region PLAYLIST-UI-METHODS

        private void AddPlaylistClick(object sender, RoutedEventArgs e) {
            newPlayList(new PlayList());
            // The scroll is requested right after the dialog is shown; the new playlist joins the
            // list only once the dialog is confirmed.
            Dispatcher.Invoke(new Action(() => { PlaylistScrollViewer.ScrollToEnd(); }));
        }
        private void SelectPlaylistClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            activePlaylist = button?.DataContext as PlayList;
        }
        private void CopyPlaylistClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            // The copy made by the PlayList copy constructor must still pass the unique-name check
            // before it can be added.
            var item = activePlaylist = button?.DataContext as PlayList;
            newPlayList(new PlayList(item));
        }
        /// <summary>
        /// Adds, selects and saves a valid playlist; an invalid name keeps the dialog open.
        /// </summary>
        private void newPlayList(PlayList item) {
            DialogHost.Show(new EditPlayList() { DataContext = item },
            (object sndr, DialogClosingEventArgs eventArgs) => {
                if (!Equals(eventArgs.Parameter, true))
                    return;

                if (isValid(item)) {
                    PlayLists.Add(item);
                    activePlaylist = item;
                    updatePlaylist();
                } else {
                    eventArgs.Cancel();
                }
            });
        }

        private void EditPlaylistClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            // The playlist is edited in place. On success, assigning activePlaylist again only
            // refreshes the titles, because the setter returns early for the same playlist.
            var item = activePlaylist = button?.DataContext as PlayList;
            DialogHost.Show(new EditPlayList() { DataContext = item },
            (object sndr, DialogClosingEventArgs eventArgs) => {
                if (!Equals(eventArgs.Parameter, true))
                    return;

                if (isValid(item)) {
                    activePlaylist = item;
                    updatePlaylist();
                } else {
                    eventArgs.Cancel();
                }
            });
        }
        private void DeletePlaylistClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            var item = activePlaylist = button?.DataContext as PlayList;
            MessageBoxEx.Show("Are you sure? Do you want to delete?", (object sndr, DialogClosingEventArgs eventArgs) => {
                if (!Equals(eventArgs.Parameter, true))
                    return;

                // The selection moves to the playlist now at the deleted index, clamped to the
                // end. With none left, Schedules is cleared and the selection reset.
                int index = PlayLists.IndexOf(item);
                App.Log("Delete Playlist: " + item.Name);
                PlayLists.Remove(item);

                if (PlayLists.Count == 0) { //no need to change next
                    Schedules?.Clear();
                    activePlaylist = null;
                } else {
                    //-1 if last item
                    if (index >= PlayLists.Count)
                        index = PlayLists.Count - 1;

                    activePlaylist = PlayLists.ElementAt(index);
                }
                updatePlaylist();
            });
        }
        #endregion

        #endregion


        /*
         * Here we are converting our music file into raw and copying it into memory card
         */

        #region CONVERT_AND_COPY_TO_DEVICE_CODS

        private bool checkGroupConflict() {
            // Maps each non-zero Type in the active playlist to the names that use it, joined with
            // ', '. Every type with more than one name goes into a single message, and true is
            // returned to stop conversion. Example: two Type 3 groups 'M1' and 'M2' give the line
            // '3 has M1, M2'.
            var prefixDup = new Dictionary<int, string>();
            foreach (string name in activePlaylist.Groups) {
                var grp = GroupItem.getGroup(name);
                if (grp != null && grp.Type != 0) {
                    if (prefixDup.ContainsKey(grp.Type))
                        prefixDup[grp.Type] += ", " + name;
                    else
                        prefixDup.Add(grp.Type, name);
                }
            }

            if (prefixDup.Count != 0) {
                var hasError = false;
                var message = "Please check, one or more group has same prefix\n";
                foreach (var key in prefixDup.Keys) {
                    var value = prefixDup[key];
                    if (value.Contains(",")) {
                        message += key + " has " + value + "\n";
                        hasError = true;
                    }
                }
                if (hasError)
                    MessageBoxEx.Show(message, null);
                return hasError;
            }
            return false;
        }
        private void ConvertClick(object s, RoutedEventArgs ev) {
            // Conversion needs a valid, unexpired licence, a selected playlist and no type
            // conflicts. If the drive already holds files or non-system folders, the user must
            // agree to format it first. An empty drive, or no drive at all, goes straight to the
            // work.
            if (!App.Licence.IsValid || App.Licence.IsExpired) {
                App.ShowLicenceExpired();
                return;
            }
            if (activePlaylist == null) {
                MessageBoxEx.Show("Select playlist before converting!", null);
                return;
            }
            if (checkGroupConflict()) {
                return;
            }
            // Only the first letter of the drive name is used, so 'E:\' gives 'E:'.
            var driveName = ((SelectedDrive == null) ? null : SelectedDrive.Name[0].ToString()) + ":";
            // Adds root files to the folder count from DirectoriesCount.
            var filesCount = (SelectedDrive == null) ? 0 : SelectedDrive.RootDirectory.GetFiles().Length + DirectoriesCount();
            App.Log($"Converting: {filesCount} Copying: {driveName}");
            if (filesCount > 0) {
                MessageBoxEx.Show($"Selected {driveName} drive have {filesCount} files/directories,\nDo you want to format?", (object sndr, DialogClosingEventArgs eventArgs) => {
                    if (!Equals(eventArgs.Parameter, true))
                        return;


                    doConvertWork();
                });
            } else {
                doConvertWork();
            }
        }
        /// <summary>
        /// Runs conversion and copying on a BackgroundWorker while a dialog shows convertStatus.
        /// The dialog is opened on the UI thread from inside the worker. Its session is captured
        /// when the dialog opens, so the worker's completion can close it. Closing the dialog while
        /// the work runs asks the worker to cancel, and convertFiles checks for this between steps.
        /// </summary>
        void doConvertWork() {
            var background = new BackgroundWorker();
            var convertStatus = new ConvertStatus();
            DialogSession session = null;

            var finished = false;

            background.DoWork += delegate (object sender, DoWorkEventArgs e) {
                closeDevice();
                Thread.Sleep(500);

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    DialogHost.Show(new ConvertDialog(convertStatus),
                    delegate (object sndr, DialogOpenedEventArgs eventArgs) {
                        session = eventArgs.Session;
                    },
                    delegate (object sndr, DialogClosingEventArgs eventArgs) {
                        // When the dialog closes before the work has finished, the status says
                        // whether the user cancelled or an error ended it. A closing after success
                        // only closes the dialog.
                        var isCancelled = false;
                        if (background.IsBusy) {
                            background.CancelAsync();
                            isCancelled = true;
                        }
                        if (!finished) {
                            if (isCancelled) {
                                convertStatus.Status = "Canceled please wait..";
                                App.Log("Converting canceled by used");
                            } else
                                App.Log(convertStatus.Status = "Converting canceled due to error please check log.");
                        }
                    });
                }));

                // && skips doCopyBackground when conversion fails, so finished is true only when
                // both steps succeed.
                finished = convertFiles(convertStatus, background, e) && doCopyBackground(convertStatus);
                Thread.Sleep(500);
            };
            background.WorkerSupportsCancellation = true;
            background.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e) {
                //only to handle double clicked in dailog before drawing , close dialog automaticaly
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    if (session != null && !session.IsEnded)
                        session?.Close(false);
                }));
            };

            background.RunWorkerAsync();
        }

        /// <summary>
        /// Counts root folders other than 'System Volume Information' and '$Recycle.Bin', compared
        /// in lowercase. Any error returns 1, so ConvertClick asks before formatting instead of
        /// skipping the prompt.
        /// </summary>
        private int DirectoriesCount() {
            try {
                var count = 0;
                foreach (DirectoryInfo info in SelectedDrive.RootDirectory.GetDirectories()) {
                    var name = info.Name.ToLower();
                    if (!(
                        name.Equals("system volume information") ||
                        name.Equals("$recycle.bin") ||
                        name.Equals(".") ||
                        name.Equals("..")
                    ))
                        count++;
                }
                return count;
            } catch {
                return 1;
            }
        }

        /// <summary>
        /// Formats the selected drive, then copies the release folder built by convertFiles onto it
        /// while monitorFolder reports progress. Returns true only when formatting worked and
        /// CopyFolder reports zero failed files; no drive, a failed format or an exception gives
        /// false. Without KeepOriginal the release folder is deleted after copying.
        /// </summary>
        private bool doCopyBackground(ConvertStatus convertStatus) {
            try {
                // all files converted copy to device
                var playlist = activePlaylist;
                var path = "./Release/" + playlist.Name + "/";

                // if no drivers
                if (SelectedDrive == null)
                    return false;

                var letter = SelectedDrive.Name[0];
                var drive = $"{letter}:";

                // The chained assignments set the status, append the text to LogHistory and log it
                // in one line.
                App.Log(convertStatus.Status = LogHistory = "Formating Drive: " + drive);

                convertStatus.Job++;
                convertStatus.Phase++;

                bool isFormatted = API.FileSystem.FormatDrive(drive, convertStatus);
                convertStatus.Status = LogHistory = "Formating Done";
                Thread.Sleep(500);
                if (!isFormatted) {
                    App.Log(convertStatus.Status = LogHistory = "Failed to format, please check drive / antivirous");
                } else {
                    var target = SelectedDrive.RootDirectory.FullName;

                    App.Log(convertStatus.Status = LogHistory = "Copying Files");

                    convertStatus.Job++;
                    convertStatus.Phase++;
                    // stopMonitor is reset before the monitor starts and set again after copying,
                    // which ends its polling loop.
                    stopMonitor = false;
                    monitorFolder(path, convertStatus);

                    // CopyFolder returns the number of files it failed to copy. KeepOriginal is
                    // passed to it and also decides below whether the release folder is removed.
                    var status = API.FileSystem.CopyFolder(path, target, App.Licence.KeepOriginal);
                    App.Log(convertStatus.Status = LogHistory = status != 0 ? $"Failed to copy {status} file(s)" : "Copied");

                    stopMonitor = true;
                    if (!App.Licence.KeepOriginal) {
                        API.FileSystem.DeleteDirectory(path);
                    }

                    return status == 0;
                }

            } catch (Exception ex) {
                convertStatus.Status = LogHistory = ex.Message;
            }
            return false;
        }

        private bool stopMonitor = false;
        /// <summary>
        /// Polls the release folder every two seconds and adds the drop in its file count to Job.
        /// Example: 40 files, then 35, adds 5 jobs and shows '35 files are left'. Only files
        /// directly in the folder are counted, not those in subfolders. It runs until stopMonitor
        /// is set, and nothing awaits it because it is async void.
        /// </summary>
        private async void monitorFolder(string dir, ConvertStatus convertStatus) {
            await Task.Run(new Action(() => {
                var lastCheckedFileCount = new DirectoryInfo(dir).GetFiles().Length;
                while (!stopMonitor) {
                    var currentCheckedFileCount = new DirectoryInfo(dir).GetFiles().Length;
                    convertStatus.Job += lastCheckedFileCount - currentCheckedFileCount;
                    convertStatus.Status = currentCheckedFileCount + " files are left";
                    Thread.Sleep(2000);
                    lastCheckedFileCount = currentCheckedFileCount;
                }
            }));
        }

        /// <summary>
        /// Builds the release folder for the active playlist. It clears the folder, assigns free
        /// prefixes to Type 0 groups, writes BELL.TXT and MENU.TXT, copies panchangam data for
        /// prefix 'A' groups, and converts each group's files to .ahm raw files. Cancellation is
        /// checked between steps and before each file, and when set it sets e.Cancel and returns
        /// false. Returns true only when every step completes.
        /// </summary>
        private bool convertFiles(ConvertStatus convertStatus, BackgroundWorker background, DoWorkEventArgs e) {
            convertStatus.Status = "Preparing...";
            // Four fixed jobs and phases, plus two jobs per file: one for converting and one
            // counted while copying. Example: 30 files give 4 + 60 = 64 jobs.
            convertStatus.Jobs = 4;
            convertStatus.Phases = 4;

            var playlist = activePlaylist;
            LogHistory = "Creating BELL.TXT file";
            convertStatus.Jobs += playlist.FileCount * 2; //one for encoding one for copying

            // if cancel stop everything
            if (background.CancellationPending) {
                e.Cancel = true;
                return false;
            }
            var path = "./Release/" + playlist.Name + "/";
            // Cleared and recreated so that files left from an earlier conversion of this playlist
            // don't reach the drive.
            API.FileSystem.DeleteDirectory(path);
            Directory.CreateDirectory(path);

            if (background.CancellationPending) {
                e.Cancel = true;
                return false;
            }

            convertStatus.Job++;

            convertStatus.Phase++;

            // if prefix == 0 assign new pattern to it
            convertStatus.Status = "Creating Config File";
            // Type 0 groups take the next entry of GroupItem.FREE_PREFIX in playlist order. The
            // limit is checked before each group, so once every free prefix is used, the next
            // group of any type stops the conversion.
            var tollCount = 0;
            foreach (var name in playlist.Groups) {
                var grp = GroupItem.getGroup(name);

                if (tollCount >= GroupItem.FREE_PREFIX.Length) {
                    App.Log(convertStatus.Status = $"One playlist can have {GroupItem.FREE_PREFIX.Length} groups, but it has {tollCount}");
                    return false;
                }

                if (grp.Type == 0)
                    grp.Prefix = GroupItem.FREE_PREFIX[tollCount++];
            }

            var playlistHex = playlist.HexCode;
            // The hex code text is limited to 1000 characters; a longer one refuses the playlist
            // before BELL.TXT or MENU.TXT is written.
            if (playlistHex.Length > 1000) {
                App.Log(convertStatus.Status = "HexCode more then 1000 byte, please remove some files or shcedules...");
                Thread.Sleep(2000);
                return false;
            }
            
            File.WriteAllText(path + "BELL.TXT", playlistHex);
            File.WriteAllText(path + "MENU.TXT", playlist.MenuCode);

            Thread.Sleep(100);

            if (background.CancellationPending) {
                e.Cancel = true;
                return false;
            }
            convertStatus.Job++;

            convertStatus.Phase++;

            convertStatus.Status = "Preparing converstion...";

            Thread.Sleep(100);

            if (background.CancellationPending) {
                e.Cancel = true;
                return false;
            }

            foreach (var name in playlist.Groups) {
                var grp = GroupItem.getGroup(name);

                // A group with prefix 'A' brings the whole panchangam folder into the release
                // folder; a copy error stops the conversion.
                if (grp != null && grp.Prefix == "A") { //if panjangam then add to file
                    try {
                        var dir = new DirectoryInfo(App.PanjangamPath);
                        if (dir.Exists) {
                            API.FileSystem.CopyFolder(dir.FullName, path, true);
                        }
                    } catch (Exception ex) {
                        App.LogError("Copying Panchangam:", ex.ToString());
                        return false;
                    }
                }
            }

            foreach (var name in playlist.Groups) {
                var grp = GroupItem.getGroup(name);

                if (grp != null) {
                    var i = 1;
                    foreach (var item in grp.Files) {
                        try {
                            // Prefix 'A' files keep their own base names. Other groups are
                            // numbered from 1 in list order, so the third file of a group with
                            // prefix 'B' becomes 'B3.ahm'.
                            var output = grp.Prefix == "A" ? Path.GetFileNameWithoutExtension(item.Name) : grp.Prefix + i;
                            output = path + output + ".ahm";

                            if (background.CancellationPending) {
                                e.Cancel = true;
                                return false;
                            }
                            convertStatus.Job++;

                            // A missing source file is reported and skipped but still counted as a
                            // job, so conversion goes on. Any conversion error ends the whole run.
                            if (File.Exists(item.FilePath)) {
                                LogHistory = convertStatus.Status = $"Converting {Path.GetFileName(item.FilePath)}";
                                WaveFile.WavToRaw(item.FilePath, output);
                            } else {
                                LogHistory = convertStatus.Status = $"Missing {Path.GetFileName(item.FilePath)}";
                            }
                        } catch (Exception ex) {
                            App.LogError("Error Copying File", item.FilePath + " [MSG]" + ex.ToString());
                            return false;
                        }
                        i++;
                    }
                }
            }
            return true;
        }
        #endregion

        /*
         * This part updates License
         */
        #region LICENCE_MANAGEMENT

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _history;
        /// <summary>
        /// The setter appends instead of replacing: each assignment adds the value and a newline,
        /// and the getter returns everything so far. Assigning the same text twice logs it twice.
        /// </summary>
        public string LogHistory {
            get => _history;
            set {
                _history += (value + "\n");
                OnPropertyChanged("LogHistory");
            }
        }

        private string _licence;
        public string Licence {
            get => _licence;
            private set {
                _licence = value;
                OnPropertyChanged("Licence");
            }
        }

        public void updateLicence() {
            // Shows 'Loading...' until App.Licence is set, then the business name and expiry date.
            // IsExpired is raised again because it is computed from App.Licence.
            Licence = (App.Licence == null) ? "Loading..." : $"Licenced to : {App.Licence.BusinessName}, Expiry At : {App.Licence.ExpiryDate:dd/MM/yyy}";
            OnPropertyChanged("IsExpired");
        }
        #endregion


        /*
         * This part stuff related to Panjangam
         * builtin setting menu
         * links
         */

        #region Startup-Link_Setting_Menus

        private void ResourceClick(object sender, RoutedEventArgs e) => openUrl(App.GDRIVE_PATH);

        private void WebLinkClick(object sender, RoutedEventArgs e) => openUrl(App.APP_WEB_PATH);

        private void SettingsClick(object sender, RoutedEventArgs e) => DialogHost.Show(new Dialogs.Settings());

        private void LicenceClick(object sender, RoutedEventArgs e) {
            // The licence text and the expired flag are refreshed whenever the licence dialog
            // closes, whatever the user chose.
            var closeUI = new DialogClosingEventHandler((object sndr, DialogClosingEventArgs eventArgs) => {
                updateLicence();
            });
            DialogHost.Show(new LicencingWindow(), closeUI);
        }

        /// <summary>
        /// UseShellExecute hands the address to the shell, so its default handler opens it.
        /// </summary>
        private void openUrl(string uri) => Process.Start(new ProcessStartInfo {
            UseShellExecute = true,
            FileName = uri
        });

        private void UpdatePanjangam(object s, RoutedEventArgs ev) {
            // Reads the last available date from max.txt as yyyyMMdd, then downloads one yyMM.txt
            // file per month into App.PanjangamPath, from the current month up to that date. An
            // exception from a download or from parsing ends the loop, and files already
            // downloaded stay.
            LoadingDialog.doJob(() => {
                var lastMonth = DateTime.ParseExact(Encoding.ASCII.GetString(API.FileSystem.DownloadData(App.PANJANGAM_PATH + "max.txt")), "yyyyMMdd", CultureInfo.InvariantCulture);
                // Removing Day - 1 days gives the 1st of the month: on the 17th, 16 days are
                // removed.
                var currentMonth = DateTime.Today.AddDays(1 - DateTime.Today.Day);
                Directory.CreateDirectory(App.PanjangamPath);
                while (currentMonth <= lastMonth) {
                    var name = currentMonth.ToString("yyMM") + ".txt";
                    App.Log(App.Loading.Status = $"Downloading: {currentMonth:MMMM yyyy}");
                    API.FileSystem.DownloadFile(App.PANJANGAM_PATH + name, App.PanjangamPath + name);
                    // Stepping from the 1st of each month reaches max.txt's month whatever its day.
                    currentMonth = currentMonth.AddMonths(1);
                }
            }, null);
        }

        #endregion

        /*
            Implements drag and drop for reaarging
            Implements drop for adding
        */
        #region DRAG_N_DROP

        private void Files_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var item = sender as ItemsControl;
            // A Move drag starts only when the press lands on a FileItem row.
            if (GetObjectDataFromPoint(item, e.GetPosition(item)) is FileItem fileItem) {
                DragDrop.DoDragDrop(item, fileItem, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Moves the dragged file to the target's position in both the bound list and the active
        /// group, using the same indices, then saves. A drop outside any row does nothing.
        /// </summary>
        private void Files_Drop(object sender, DragEventArgs e) {
            var listBox = sender as ItemsControl;
            if (e.Data.GetData(typeof(FileItem)) is FileItem dragged) {
                if (GetObjectDataFromPoint(listBox, e.GetPosition(listBox)) is FileItem target) {
                    //since this files only can sort the playlist and playlist is xml we need to re assign index
                    var oldIndex = Files.IndexOf(dragged);
                    var newIndex = Files.IndexOf(target);

                    if (newIndex < Files.Count) {
                        Files.Move(oldIndex, newIndex);
                        activeGroup.Move(oldIndex, newIndex);
                        updatePlaylist();
                    }
                    updateGroup();
                }
            }
        }

        /// <summary>
        /// Hit-tests the point and walks up the visual tree until it reaches one of the control's
        /// item containers, then returns that container's item. ItemFromContainer gives UnsetValue
        /// for anything that is not a container. Reaching the control itself or the top of the tree
        /// returns null, and so does a point over nothing.
        /// </summary>
        static object GetObjectDataFromPoint(ItemsControl source, Point point) {
            if (source.InputHitTest(point) is UIElement element) {
                object databound = DependencyProperty.UnsetValue;
                while (databound == DependencyProperty.UnsetValue) {
                    databound = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (databound == DependencyProperty.UnsetValue) {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == null || element == source) {
                        return null;
                    }
                }
                if (databound != DependencyProperty.UnsetValue) {
                    return databound;
                }
            }
            return null;
        }
        #endregion

        private void Group_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // A press on a sequence entry makes ScheduledItems the only drop target and starts a
            // Move drag, so Group_Drop takes its reorder branch. The activeGroup setter switches
            // the target back to the sequence panel.
            if (GetObjectDataFromPoint(ScheduledItems, e.GetPosition(ScheduledItems)) is GroupItem group) {
                //instated of draging we change context as move so its fully by drag and drop
                SequenceScrollViewer.Drop -= Group_Drop;
                SequenceScrollViewer.AllowDrop = false;

                ScheduledItems.Drop -= Group_Drop;
                ScheduledItems.Drop += Group_Drop;
                ScheduledItems.AllowDrop = true;
                DragDrop.DoDragDrop(ScheduledItems, group, DragDropEffects.Move);
            }
        }

        private void Group_Drop(object sender, DragEventArgs e) {
            // A Copy drop comes from the group list and adds a group to the active schedule. Any
            // other effect is a reorder inside Sequence, applied to the schedule with the same
            // indices.
            if (e.Effects == DragDropEffects.Copy) {
                if (activePlaylist == null || activeSchedule == null) {
                    MessageBoxEx.Show("Select playlist and schedule before adding!", null);
                    return;
                }
                var group = e.Data.GetData(typeof(GroupItem)) as GroupItem;
                if (group == null)
                    return;

                // The file limit is checked only for a group new to the playlist, since a group
                // already present adds no files. Example: with App.MaxAudioFile at 100, a playlist
                // holding 90 files refuses a group of 15 and asks to remove 5.
                if (!activePlaylist.Groups.Contains(group.Name)) {
                    var total = activePlaylist.FileCount + group.FileCount;
                    if (total > App.MaxAudioFile) {
                        MessageBoxEx.Show($"Maximum {App.MaxAudioFile} audio files only supported, please remove {total - App.MaxAudioFile} from any group and try again!", null);
                        return;
                    }
                }

                // A non-zero Type may be used by only one group per playlist; the message names
                // the group that already uses it.
                if (hasPrefix(group, out GroupItem sameType)) {
                    MessageBoxEx.Show($"Group '{sameType.Name}' and '{group.Name}' are same type, please change anyone.", null);
                    return;
                }

                // Sequence gets a copy of the group, and the schedule stores only its name.
                Sequence?.Add(new GroupItem(group));
                activeSchedule?.AddGroup(group.Name);
                updatePlaylist();
                Dispatcher.Invoke(new Action(() => { SequenceScrollViewer.ScrollToEnd(); }));
            } else {
                //if its within group then reassign sequnece
                var listBox = sender as ItemsControl;
                if (e.Data.GetData(typeof(GroupItem)) is GroupItem dragged) {
                    if (GetObjectDataFromPoint(listBox, e.GetPosition(listBox)) is GroupItem target) {
                        //since this groups only can sort the playlist and playlist is xml we need to re assign index
                        var oldIndex = Sequence.IndexOf(dragged);
                        var newIndex = Sequence.IndexOf(target);

                        if (newIndex < Sequence.Count) {
                            Sequence.Move(oldIndex, newIndex);
                            activeSchedule.Move(oldIndex, newIndex);
                            updatePlaylist();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raising Groups after each key runs the search filter again with the current text.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e) => OnPropertyChanged("Groups");
    }
}
