/*
 * Keeps the list of all projects, stored as one JSON file in the project folder, and mirrors it
 * into a BindingList for data binding. The constructors, CopyProjectData, Save and Load rebuild
 * the bound list afterwards, so it holds the same instances in the same order. Load first moves
 * files from an older root folder into the project folder, then reads the list file if it exists.
 * Save sorts by menu title and writes the list back. Import parses a single project file with
 * JsonParseProject.
 */
using COI.ProjectSettings.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;


namespace COI.ProjectSettings
{
    [DataContract]
    public class ProjectSettingsListObject : SharedProjectSettingMethods
    {
        /// <summary>
        /// This is the only serialized member. BoundProjectList is not a data member and is always
        /// rebuilt from this list.
        /// </summary>
        [DataMember] public List<ProjectSettings> ProjectSettingsList;

        public BindingList<ProjectSettings> BoundProjectList = new BindingList<ProjectSettings>();

        public ProjectSettingsListObject()
        {
            // The default constructor starts with one project built from the defaults, so a fresh
            // object is never empty.
            ProjectSettingsList = new List<ProjectSettings>() { new ProjectSettings() };
            SyncBoundList();
        }

        public ProjectSettingsListObject(List<ProjectSettings> projectSettingsList)
        {
            // Keeps the caller's list by reference without copying it, so later changes made
            // through either reference affect both.
            ProjectSettingsList = projectSettingsList;
            SyncBoundList();
        }

        /// <summary>
        /// Copies values through the property setters, so empty titles and paths in fieldValuesIn
        /// are ignored and each setter stamps LastModified. Id, Header, Footer and CreatedOn are
        /// not copied. An index outside the list throws ArgumentOutOfRangeException from List.
        /// </summary>
        public void CopyProjectData(int index, ProjectSettings fieldValuesIn)
        {
            ProjectSettingsList[index].TestStandEnvironmentFilePath = fieldValuesIn.TestStandEnvironmentFilePath;
            ProjectSettingsList[index].DatabaseName = fieldValuesIn.DatabaseName;
            ProjectSettingsList[index].EPDataService = fieldValuesIn.EPDataService;
            ProjectSettingsList[index].FASTPolicyData = fieldValuesIn.FASTPolicyData;
            ProjectSettingsList[index].LogoFilePath = fieldValuesIn.LogoFilePath;
            ProjectSettingsList[index].MaxReportsToShow = fieldValuesIn.MaxReportsToShow;
            ProjectSettingsList[index].MenuTitle = fieldValuesIn.MenuTitle;
            ProjectSettingsList[index].Partition = fieldValuesIn.Partition;
            ProjectSettingsList[index].ProcessModelPath = fieldValuesIn.ProcessModelPath;
            ProjectSettingsList[index].EntryPoint = fieldValuesIn.EntryPoint;
            ProjectSettingsList[index].ResultsFolderPath = fieldValuesIn.ResultsFolderPath;
            ProjectSettingsList[index].ScreenTitle = fieldValuesIn.ScreenTitle;
            ProjectSettingsList[index].SequenceFolderPath = fieldValuesIn.SequenceFolderPath;
            ProjectSettingsList[index].TrsService = fieldValuesIn.TrsService;
            ProjectSettingsList[index].TotalExecutionTime = fieldValuesIn.TotalExecutionTime;

            SyncBoundList();
        }

        public int Count => ProjectSettingsList.Count;

        public void SyncBoundList()
        {
            // Field initializers do not run when data-contract deserialization creates this
            // object, so the bound list can be null here.
            if (BoundProjectList == null)
            {
                BoundProjectList = new BindingList<ProjectSettings>();
            }

            // Clears the bound list and re-adds every item, so bound controls see a complete
            // refresh. For example, a list of 3 projects ends with exactly those 3 instances.
            BoundProjectList.Clear();

            foreach (ProjectSettings p in ProjectSettingsList)
            {
                BoundProjectList.Add(p);
            }
        }

        private string Jsonify()
        {
            MemoryStream memoryStream = new MemoryStream();
            // Serializes the list of wrapper objects, so each entry nests its record under the
            // settings member. This differs from the flat record written by ProjectSettings.Save.
            DataContractJsonSerializer dataContractSerializer = new DataContractJsonSerializer(typeof(List<ProjectSettings>));

            dataContractSerializer.WriteObject(memoryStream, ProjectSettingsList);

            byte[] jsonUtf8Bytes = memoryStream.ToArray();
            memoryStream.Close();

            return Encoding.UTF8.GetString(jsonUtf8Bytes, 0, jsonUtf8Bytes.Length);
        }

        private static List<ProjectSettings> JsonParse(string json)
        {
            List<ProjectSettings> outObject = new List<ProjectSettings>();
            MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json));

            // Through as, a result that is not a List<ProjectSettings> becomes null.
            List<ProjectSettings> listOut = new DataContractJsonSerializer(outObject.GetType()).ReadObject(memoryStream) as List<ProjectSettings>;
            memoryStream.Close();

            return listOut;
        }

        public void Save()
        {

            // Orders by MenuTitle with culture-aware CompareTo and puts null titles first. A
            // non-null title against null gives 1, null against non-null gives -1, and two nulls
            // give 0. For example, "B", null, "A" sorts to null, "A", "B".
            ProjectSettingsList.Sort((x, y) => x.MenuTitle != null ? y.MenuTitle != null ? x.MenuTitle.CompareTo(y.MenuTitle) : 1 : y.MenuTitle != null ? -1 : 0);
            Directory.CreateDirectory((Defaults.Default.ProjectFolder));
            // Overwrites the list file on every save. The folder must end with a separator because
            // the path is concatenated.
            System.IO.File.WriteAllText((Defaults.Default.ProjectFolder + Defaults.Default.ProjectListFile), Jsonify());
            SyncBoundList();
        }

        public void Load()
        {
            // Migration runs before reading, so a list file left in the older root is moved into
            // place and then loaded in the same call.
            MigrateProjectData();

            string tempFolderPath = Defaults.Default.ProjectFolder;
            string tempFileName = Defaults.Default.ProjectListFile;

            // If no list file exists, the current list is kept, so a new object still holds its
            // single default project.
            if (System.IO.File.Exists(tempFolderPath + tempFileName))
            {
                ProjectSettingsList = JsonParse(System.IO.File.ReadAllText(tempFolderPath + tempFileName));
            }

            SyncBoundList();


        }

        /// <summary>
        /// Runs only when the list file exists in the fixed older root. It moves that file into the
        /// project folder and then moves each matching project file from the root alongside it.
        /// </summary>
        private static void MigrateProjectData()
        {
            string rootFolder = @"C:\TorvitecSharedFiles\COI\";

            if (System.IO.File.Exists(rootFolder + Defaults.Default.ProjectListFile))
            {
                if (!Directory.Exists(Defaults.Default.ProjectFolder))
                {
                    Directory.CreateDirectory(Defaults.Default.ProjectFolder);
                }

                System.IO.File.Move(rootFolder + Defaults.Default.ProjectListFile, Defaults.Default.ProjectFolder + Defaults.Default.ProjectListFile);
                // Searches only the root folder itself, not its subfolders.
                IEnumerable<string> tempFiles = Directory.EnumerateFiles(rootFolder, "*" + ".Project");

                foreach (string file in tempFiles)
                {
                    Directory.Move(file, Defaults.Default.ProjectFolder + Path.GetFileName(file));
                }

            }

        }

        /// <summary>
        /// Returns the chosen path, or null on cancel. A chosen file is parsed as a single record
        /// and wrapped in a new ProjectSettings, which keeps the Id and gets fresh stamps.
        /// BoundProjectList is not rebuilt here.
        /// </summary>
        public string SelectImportFile()
        {
            string fileType = "Project File(*." + Defaults.Default.ProjectFileExtension + ")|*." + Defaults.Default.ProjectFileExtension + "|All files (*.*)|*.*";
            string s = SelectFile("Select Project File to Import", fileType, Defaults.Default.ProjectFolder);

            if (!string.IsNullOrEmpty(s))
            {
                ProjectSettingsList.Add(new ProjectSettings(JsonParseProject(System.IO.File.ReadAllText(s))));
            }

            return s;
        }

        /// <summary>
        /// Only asks for a path and writes nothing; the return value is null if the dialog is
        /// cancelled.
        /// </summary>
        public string SelectExportFile()
        {
            string fileType = "Project File(*." + Defaults.Default.ProjectFileExtension + ")|*." + Defaults.Default.ProjectFileExtension + "|All files (*.*)|*.*";

            return SaveFile("Enter Location and Name of Export", (fileType), Defaults.Default.ProjectFolder);

        }

    }


}
