/*
 * Checks that project settings survive a save and a load through disk. The first test saves a
 * project list into the folder held by the ProjectFolder application setting, and the second saves
 * a single project to a file named from its menu title. The first test points ProjectFolder at a
 * new temp folder and puts the old value back afterwards; the second passes its folder straight to
 * Save and Load.
 */
using System;
using System.Configuration;
using System.IO;
using COI.ProjectSettings;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The project folder setting is process-wide: these tests and the plug-in tests that read the
    /// station's project list run one after another.
    /// </summary>
    [Collection("ProjectFolder")]
    public class ProjectSettingsTests
    {
        [Fact]
        public void ProjectListSavesToTheConfiguredFolderAndLoadsBack()
        {
            // A host's .config overrides ProjectFolder; Mono's settings provider does not read the
            // test assembly's config, so the test sets the same value on the settings object.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            // The settings singleton is reached at run time through its static Default property,
            // looked up by assembly-qualified type name, and cast to ApplicationSettingsBase so
            // its string indexer can read and write ProjectFolder.
            var defaults = (ApplicationSettingsBase)Type.GetType("COI.ProjectSettings.Properties.Defaults, COI.ProjectSettings")
                .GetProperty("Default").GetValue(null);
            // Kept so the finally block can restore the process-wide value for the other tests in
            // this collection.
            object projectFolder = defaults["ProjectFolder"];
            defaults["ProjectFolder"] = folder;
            try
            {
                var list = new ProjectSettingsListObject();
                // A new list already holds an entry at index 0. It is renamed Zeta and Alpha is
                // added, so the Alpha-then-Zeta order asserted below holds only if saving or
                // loading orders the list by title.
                list.ProjectSettingsList[0].MenuTitle = "Zeta";
                list.ProjectSettingsList.Add(new ProjectSettings { MenuTitle = "Alpha", DatabaseName = "EPData", Partition = "P1" });
                list.Save();
                // The folder path ends in a separator, so plain concatenation gives the list
                // file's full path.
                Assert.True(File.Exists(folder + "COI.Project.List"));

                var loaded = new ProjectSettingsListObject();
                loaded.Load();
                Assert.Equal(new[] { "Alpha", "Zeta" }, loaded.ProjectSettingsList.ConvertAll(p => p.MenuTitle));
                Assert.Equal("P1", loaded.ProjectSettingsList[0].Partition);
                Assert.Equal(2, loaded.BoundProjectList.Count);
            }
            finally
            {
                defaults["ProjectFolder"] = projectFolder;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ProjectSettingsSaveToAFileNamedAfterTheTitleAndLoadBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            var settings = new ProjectSettings { MenuTitle = " Radar ", DatabaseName = "EPData" };
            // Load is expected to read back " Radar ", so setting an empty title here must leave
            // the earlier title in place.
            settings.MenuTitle = "";
            settings.Header = "Header text";
            // The prefix "COI.", the title " Radar " trimmed to Radar, and the suffix "Project"
            // give COI.Radar.Project, the name that Load is given below.
            settings.Save(folder, "COI.", "Project");

            var loaded = new ProjectSettings();
            loaded.Load(folder, "COI.Radar.Project");
            Assert.Equal(" Radar ", loaded.MenuTitle);
            Assert.Equal("EPData", loaded.DatabaseName);
            Assert.Equal("Header text", loaded.Header);
            Assert.Equal(settings.Id, loaded.Id);
            Directory.Delete(folder, true);
        }
    }
}
