/*
 * Holds the persisted fields of one project as public fields marked for data-contract JSON. The
 * parameterless constructor fills them from the application-scoped Defaults, gives the record a
 * new Guid and sets both stamps to now. The copy constructor copies every field except the two
 * stamps, which it sets to now. ProjectSettings owns one of these records and exposes its fields
 * as properties.
 */
using COI.ProjectSettings.Properties;
using System;
using System.Runtime.Serialization;

namespace COI.ProjectSettings
{
    [DataContract]
    public class ProjectSettingsData
    {
        /// <summary>
        /// Both stamps are serialized in DataContractJsonSerializer's own DateTime format, not the
        /// culture text returned by the Get...Stamp methods.
        /// </summary>
        [DataMember] public DateTime createdOn;
        [DataMember] public DateTime lastModified;
        [DataMember] public Int32 maxReportsToShow;
        [DataMember] public string databaseName;
        [DataMember] public string epDataService;
        [DataMember] public string fastPolicyData;
        [DataMember] public string logoFilePath;
        [DataMember] public string menuTitle;
        [DataMember] public string partition;
        [DataMember] public string processModelPath;
        [DataMember] public string entryPoint;
        [DataMember] public string resultsFolderPath;
        [DataMember] public string screenTitle;
        [DataMember] public string sequenceFolderPath;
        [DataMember] public string testStandEnvironmentFilePath;
        [DataMember] public string trsService;
        [DataMember] public string header;
        [DataMember] public string footer;
        [DataMember] public Guid id;
        /// <summary>
        /// This value is kept as text. The default TimeSpan is converted with ToString, so a zero
        /// default becomes "00:00:00".
        /// </summary>
        [DataMember] public string totalExecutionTime;


        /// <summary>
        /// Data-contract deserialization does not run this constructor. Fields absent from a JSON
        /// file therefore come back as null or zero, not as these defaults.
        /// </summary>
        public ProjectSettingsData()
        {
            createdOn = DateTime.Now;
            lastModified = DateTime.Now;
            menuTitle = Defaults.Default.MenuTitle;
            screenTitle = Defaults.Default.ScreenTitle;
            logoFilePath = Defaults.Default.LogoPath;
            maxReportsToShow = Defaults.Default.MaxReportsToShow;
            sequenceFolderPath = Defaults.Default.SeqFolderPath;
            testStandEnvironmentFilePath = Defaults.Default.TSEnvFilePath;
            processModelPath = Defaults.Default.ProcessModelPath;
            entryPoint = Defaults.Default.EntryPoint;
            resultsFolderPath = Defaults.Default.ResultsFolderPath;
            databaseName = Defaults.Default.DatabaseName;
            partition = Defaults.Default.Partition;
            epDataService = Defaults.Default.EPDataService;
            trsService = Defaults.Default.TRSService;
            fastPolicyData = Defaults.Default.FastPolicyData;
            // Header and footer start empty rather than null, which matches the rule in the
            // ProjectSettings setters that ignores re-clearing an empty value.
            header = "";
            footer = "";
            // Each fresh record gets its own Guid, while the copy constructor carries the source
            // Id over unchanged.
            id = Guid.NewGuid();
            totalExecutionTime = Defaults.Default.TotalExecutionTime.ToString();
        }

        /// <summary>
        /// Copies field by field, so any field added to this class must also be added here or
        /// copies will lose it. Both stamps are set to now instead of being copied.
        /// </summary>
        public ProjectSettingsData(ProjectSettingsData settingsIn)
        {
            createdOn = DateTime.Now;
            lastModified = DateTime.Now;
            menuTitle = settingsIn.menuTitle;
            screenTitle = settingsIn.screenTitle;
            logoFilePath = settingsIn.logoFilePath;
            maxReportsToShow = settingsIn.maxReportsToShow;
            sequenceFolderPath = settingsIn.sequenceFolderPath;
            testStandEnvironmentFilePath = settingsIn.testStandEnvironmentFilePath;
            processModelPath = settingsIn.processModelPath;
            entryPoint = settingsIn.entryPoint;
            resultsFolderPath = settingsIn.resultsFolderPath;
            databaseName = settingsIn.databaseName;
            partition = settingsIn.partition;
            epDataService = settingsIn.epDataService;
            trsService = settingsIn.trsService;
            fastPolicyData = settingsIn.fastPolicyData;
            header = settingsIn.header;
            footer = settingsIn.footer;
            id = settingsIn.id;
            totalExecutionTime = settingsIn.totalExecutionTime;
        }
    }
}
