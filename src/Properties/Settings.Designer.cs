namespace EltaRo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Encrypted {
            get {
                return ((bool)(this["Encrypted"]));
            }
            set {
                this["Encrypted"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Licence {
            get {
                return ((string)(this["Licence"]));
            }
            set {
                this["Licence"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("26/06/2022\r\n1. Playlist shuffle & sort by assending added\r\n2. After licience expirey, renewal option added\r\n3. Demo time empty group exception bugg fixed\r\n4. Intractive window resize & restore icons updated\r\n\r\n27/05/2022\r\n1. Added auto generating prefix to reduce complexity\r\n2. Minor bugs fixed\r\n\r\n12/04/2022\r\n1. Drag and drop based rearranging added\r\n2. Demo file save option added\r\n3. Autoscroll to end added on creating new item\r\n4. Missing folder deleting bug fixed\r\n5. Invalid zip error messages added\r\n6. Minor UI updated\r\n\r\n05/04/2022\r\n1. Panchangam Added upto 2024\r\n2. File not get delete bug fixed\r\n\r\n03/03/2022\r\n1. Weekly based sheduling bug fixed\r\n2. Programing expanded upto 1024 bytes\r\n3. Maximum 2000 file support added\r\n\r\n19/10/2021\r\n1. Audio file re-ordering\r\n2. Dublicate playlist copying\r\n3. Converted file either copy and move option in settings\r\n4. Downloaded Zip archive can be added without extracting\r\n5. Group can be turn-off/on in device support added\r\n\r\n16/10/2021\r\n1. User can listen full demo by Schedule preview added\r\n2. Added user friendly GUI Feature\r\n3. Added contact details and revision details in settings\r\n\r\n15/10/2021\r\n1. All kind of audio file converted and kept inside Group as 16-bit Wave\r\n2. Float to ADPCM update as 16-bit Signed to ADPCM\r\n3. Removed WavStreamReader improved conversion time\r\n4. Intractive MainWindow Widgest assosiated title updated\r\n5. Imporved Logging and Detailed log added\r\n\r\n14/10/2021\r\n1. Moved to InnoSetup for auto installation\r\n2. Licence and other configurations moved to setting instant of storing XML file\r\n\r\n21/09/2021\r\nAdded feature to ignore formatting if drive new or already formatted\r\n\r\n08/09/2021\r\nImproved licence security and Original Audio File security\r\n\r\n06/09/2021\r\n1. Corrected user-friendly status monitoring\r\n2. Autosave and dirty manager introduced\r\n3. Blocked listing of all drives and listed only removable drives\r\n4. Auto detection of USB removal and insertion added\r\n5. WPF message box added\r\n6. Shell32 copy undo option removed\r\n\r\n20/08/2021\r\n1. Time based shorting schedule added\r\n2. Shell32 based actions added for copying and formatting files\r\n\r\n27/06/2021\r\n1. Week days selection in schedule introduced\r\n2. For fast configuration, introduced schedule copy\r\n\r\n13/06/2021\r\n1. Conversion performance improved by prior catching\r\n\r\n17/05/2021\r\n1. Loading and Conversation status introduced\r\n2. XML database file size optimization added\r\n3. Secured WaveFile created\r\n\r\n23/04/2021\r\n1. Groupwise file count introduced to support alert before conversation\r\n2. GUI performance improved by one-time catching Wave information\r\n\r\n13/04/2021\r\n1. Group Deletion Bugg Fixed\r\n\r\n10/04/2021\r\n1. FFMPEG removed and direct Wav2Raw Streamer introduced\r\n2. Performance Improved\r\n\r\n07/04/2021\r\n1. Licence file saved in Base64\r\n2. WaveStreamReader customized to improve speed of conversation\r\n\r\n06/04/2021\r\n1. Manual Licence removed and Online registration enhanced\r\n2. Automatic format option before copying introduced\r\n3. File count introduced due to lag of microcontroller\r\n4. Play and Preview added\r\n\r\n02/04/2021\r\nZenleTia Editor Launched")]
        public string Revision {
            get {
                return ((string)(this["Revision"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ZenleTia Editor 2022\r\nVersion 1.0.3\r\n© 2022 Example Vendor\r\nAll rights reserved\r\n\r\n\r\nExample Vendor\r\n1, Sample Street,\r\nSample Town, Sample District,\r\nSample State – 000 000.\r\nCall : +00-000-0000000\r\nMail : info@vendor.example\r\nVisit : https://vendor.example")]
        public string AboutUs {
            get {
                return ((string)(this["AboutUs"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool KeepOriginal {
            get {
                return ((bool)(this["KeepOriginal"]));
            }
            set {
                this["KeepOriginal"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool KeepWave {
            get {
                return ((bool)(this["KeepWave"]));
            }
            set {
                this["KeepWave"] = value;
            }
        }
    }
}
