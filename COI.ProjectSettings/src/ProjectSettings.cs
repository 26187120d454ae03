/*
 * Wraps one ProjectSettingsData record behind properties, and most setters stamp LastModified with
 * the current time when they change a value. The Select methods pick paths through the shared
 * dialog helpers. Saving serializes only the inner record to JSON and writes it to folderPath +
 * fileName. Loading replaces the inner record with one parsed by JsonParseProject. File names are
 * built by plain string concatenation, so folder paths must end with a separator. The default file
 * name comes from the menu title, so MenuTitle must be non-null before Save.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using COI.ProjectSettings;
using COI.ProjectSettings.Properties;

namespace COI.ProjectSettings
{
    [DataContract]
    public class ProjectSettings : SharedProjectSettingMethods
    {

        /// <summary>
        /// This is the single backing record that every property reads and writes. It is also the
        /// only member of this class serialized by its data contract, so a list of these objects
        /// serializes as a list of wrapped records.
        /// </summary>
        [DataMember] private ProjectSettingsData settings;

        // Mapping Getters and Setters from Settings to ProjectSettings
        public DateTime CreatedOn { get => settings.createdOn; set => settings.createdOn = value; }
        public string DatabaseName { get => settings.databaseName; set { settings.databaseName = value; ResetLastModified(); } }
        public string EPDataService { get => settings.epDataService; set { settings.epDataService = value; ResetLastModified(); } }
        public string FASTPolicyData { get => settings.fastPolicyData; set { settings.fastPolicyData = value; ResetLastModified(); } }
        public Guid Id { get => settings.id; set { settings.id = value; ResetLastModified(); } }
        public DateTime LastModified { get => settings.lastModified; set => settings.lastModified = value; }
        /// <summary>
        /// Setters with this guard ignore null or empty input: they keep the old value and leave
        /// LastModified unchanged. For example, setting MenuTitle to "" leaves the previous title
        /// in place.
        /// </summary>
        public string LogoFilePath { get => settings.logoFilePath; set { if (string.IsNullOrEmpty(value)) { return; } settings.logoFilePath = value; ResetLastModified(); } }
        public int MaxReportsToShow { get => settings.maxReportsToShow; set { settings.maxReportsToShow = value; ResetLastModified(); } }
        public string MenuTitle { get => settings.menuTitle; set { if (string.IsNullOrEmpty(value)) { return; } settings.menuTitle = value; ResetLastModified(); } }
        public string Partition { get => settings.partition; set { settings.partition = value; ResetLastModified(); } }
        public string ResultsFolderPath { get => settings.resultsFolderPath; set { settings.resultsFolderPath = value; ResetLastModified(); } }
        public string ScreenTitle { get => settings.screenTitle; set { if (string.IsNullOrEmpty(value)) { return; } settings.screenTitle = value; ResetLastModified(); } }
        public string SequenceFolderPath { get => settings.sequenceFolderPath; set { if (string.IsNullOrEmpty(value)) { return; } settings.sequenceFolderPath = value; ResetLastModified(); } }
        public string TestStandEnvironmentFilePath { get => settings.testStandEnvironmentFilePath; set { if (string.IsNullOrEmpty(value)) { return; } settings.testStandEnvironmentFilePath = value; ResetLastModified(); } }
        public string TrsService { get => settings.trsService; set { settings.trsService = value; ResetLastModified(); } }
        public string ProcessModelPath { get => settings.processModelPath; set { if (string.IsNullOrEmpty(value)) { return; } settings.processModelPath = value; ResetLastModified(); } }
        public string EntryPoint { get => settings.entryPoint; set { if (string.IsNullOrEmpty(value)) { return; } settings.entryPoint = value; ResetLastModified(); } }
        public string TotalExecutionTime { get => settings.totalExecutionTime; set { if (string.IsNullOrEmpty(value)) { return; } settings.totalExecutionTime = value; ResetLastModified(); } }

        /// <summary>
        /// Null or empty input is ignored only when the stored header is already empty. A non-empty
        /// header can therefore be cleared to "", and clearing it stamps LastModified, while
        /// setting "" over "" does nothing.
        /// </summary>
        public string Header { 
            get => settings.header; 
            set 
            { 
                if((string.IsNullOrEmpty(value)) && (string.IsNullOrEmpty(settings.header)))
                {
                    return;
                }
                settings.header = value; ResetLastModified(); 
            } 
        }
        /// <summary>
        /// Follows the same rule as Header: a non-empty footer can be cleared, but clearing an
        /// already empty footer does nothing.
        /// </summary>
        public string Footer { 
            get => settings.footer; 
            set 
            {
                if ((string.IsNullOrEmpty(value)) && (string.IsNullOrEmpty(settings.footer)))
                {
                    return;
                }
                settings.footer = value; 
                ResetLastModified(); 
            } 
        }

        /// <summary>
        /// Starts from a fresh record filled from the application defaults, with a new Guid and
        /// both stamps set to now.
        /// </summary>
        public ProjectSettings()
        {
            settings = new ProjectSettingsData();
        }

        /// <summary>
        /// Copies through the ProjectSettingsData copy constructor, so the two objects never share
        /// a record. The copy keeps the Id, but CreatedOn and LastModified are reset to now.
        /// </summary>
        public ProjectSettings(ProjectSettings settingsIn)
        {
            settings = new ProjectSettingsData(settingsIn.settings);
        }

        /// <summary>
        /// Copies the given record rather than keeping it, so later changes to settingsIn do not
        /// reach this object.
        /// </summary>
        public ProjectSettings(ProjectSettingsData settingsIn)
        {
            settings = new ProjectSettingsData(settingsIn);
        }

        /// <summary>
        /// Formats with DateTime.ToString, so the text follows the current culture.
        /// </summary>
        public string GetCreatedOnStamp()
        {
            return settings.createdOn.ToString();
        }

        public string GetLastModifiedStamp()
        {
            return settings.lastModified.ToString();
        }

        public void ResetLastModified()
        {
            settings.lastModified = DateTime.Now;
        }

        public string SelectFastFolder()
        {
            return SelectFolder("Select FAST Policy Folder", FASTPolicyData);
        }

        public string SelectLogoFile()
        {
            // A logo path with no extension is treated as a folder and opened directly; otherwise
            // the dialog starts in the file's folder, e.g. C:\Logos\a.png opens C:\Logos. The path
            // is first made absolute, so a relative path resolves against the current working
            // directory.
            string initialDirectory = string.IsNullOrEmpty(Path.GetExtension(LogoFilePath)) ? Path.GetFullPath(LogoFilePath) : Path.GetDirectoryName(Path.GetFullPath(LogoFilePath));

            return SelectFile("Select Logo File", "(*.BMP;*.JPG;*.GIF;*.PNG;*.ICO)|*.BMP;*.JPG;*.GIF;*.PNG;*.ICO|All files (*.*)|*.*", initialDirectory);
        }

        public string SelectTestStandEnvironmentFile()
        {
            // Uses the same extension rule as the logo picker, but the path is used as stored,
            // without being made absolute.
            string initialDirectory = string.IsNullOrEmpty(Path.GetExtension(TestStandEnvironmentFilePath)) ? TestStandEnvironmentFilePath : Path.GetDirectoryName(TestStandEnvironmentFilePath);

            return SelectFile("Select Environment File", "(*.TSENV)|*.TSENV|All files (*.*)|*.*", initialDirectory);
        }

        public string SelectProcessModelFile()
        {
            string initialDirectory = string.IsNullOrEmpty(Path.GetExtension(ProcessModelPath)) ? ProcessModelPath : Path.GetDirectoryName(ProcessModelPath);

            return SelectFile("Select Process Model File", "TestStand Sequence(*.SEQ)|*.SEQ|All files (*.*)|*.*", initialDirectory);
        }

        public string SelectResultsFolder()
        {
            return SelectFolder("Select Results File Folder", ResultsFolderPath);
        }

        public string SelectSequenceFolder()
        {
            // A stored path that has an extension is treated as a file, so the folder dialog
            // starts at its parent folder.
            string initialDirectory = string.IsNullOrEmpty(Path.GetExtension(SequenceFolderPath)) ? SequenceFolderPath : Path.GetDirectoryName(SequenceFolderPath);

            return SelectFolder("Select Project File Folder", initialDirectory);
        }

        public string SelectSequenceFile()
        {
            string initialDirectory = string.IsNullOrEmpty(Path.GetExtension(SequenceFolderPath)) ? SequenceFolderPath : Path.GetDirectoryName(SequenceFolderPath);

            return SelectFile("Select .seq file", "seq files (*.seq)|*.seq", initialDirectory);
        }

        /// <summary>
        /// Writes the inner record with DataContractJsonSerializer into a memory stream and decodes
        /// the bytes as UTF-8. The JSON keys are the record's field names, which is the shape
        /// JsonParseProject reads back.
        /// </summary>
        private string Jsonify()
        {
            MemoryStream memoryStream = new MemoryStream();
            DataContractJsonSerializer dataContractSerializer = new DataContractJsonSerializer(typeof(ProjectSettingsData));

            dataContractSerializer.WriteObject(memoryStream, settings);

            byte[] jsonUtf8Bytes = memoryStream.ToArray();
            memoryStream.Close();

            return Encoding.UTF8.GetString(jsonUtf8Bytes, 0, jsonUtf8Bytes.Length);
        }

        /// <summary>
        /// Builds the file name as prefix + trimmed menu title + "." + extension. For example, "P."
        /// + " Line A " + "json" gives "P.Line A.json".
        /// </summary>
        public void Save(string folderPath, string saveFilePrefix, string saveFileExtension)
        {
            Save(folderPath, (saveFilePrefix + settings.menuTitle.Trim() + "." + saveFileExtension));
        }

        public void Save(string folderPath, string fileName)
        {
            // CreateDirectory does nothing if the folder already exists. WriteAllText then
            // overwrites any existing file of the same name.
            Directory.CreateDirectory((folderPath));
            System.IO.File.WriteAllText((folderPath + fileName), Jsonify());
        }

        public void Save()
        {
            // Uses the project folder, prefix and extension from the application settings,
            // following the same naming rule as the three-argument overload.
            Save(Defaults.Default.ProjectFolder, Defaults.Default.ProjectFilePrefix + settings.menuTitle.Trim() + "." + Defaults.Default.ProjectFileExtension);
        }

        public void Load(string folderPath, string fileName)
        {
            // If the file is missing, the current record is left untouched. Otherwise the whole
            // record is replaced, so unsaved changes are lost and no new LastModified stamp is
            // set.
            if (System.IO.File.Exists(folderPath + fileName))
            {
                settings = JsonParseProject(System.IO.File.ReadAllText(folderPath + fileName));
            }

        }

    }


}
