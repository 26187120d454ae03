/*
 * Static helpers shared by the settings classes: three dialog wrappers that return a chosen path
 * or null, and a parser for a single project record. Each dialog is created, configured, shown
 * modally and disposed in finally. An IOException raised meanwhile is shown in a message box and
 * turned into null, so callers only need a null check. JsonParseProject reads files written by
 * ProjectSettings.Save.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using System.Text;

namespace COI.ProjectSettings
{
    [DataContract]
    public class SharedProjectSettingMethods
    {
        internal static string SelectFile(string title = "Select a File", string fileType = "All files (*.*)|*.*", string initialDirectory = @"c:\")
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            try
            {
                openFileDialog.Title = title;
                openFileDialog.InitialDirectory = initialDirectory;
                openFileDialog.Filter = fileType;
                // FilterIndex is 1-based, so the first description and pattern pair in fileType is
                // preselected.
                openFileDialog.FilterIndex = 1;
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes, so relative paths resolved elsewhere are not affected by browsing.
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Get the path of specified file
                    return openFileDialog.FileName;
                }

                // Any result other than OK, such as Cancel, yields null.
                return null;
            }
            catch (IOException)
            {
                MessageBox.Show($"Error produced while browsing or selecting a file", "File Browser Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                openFileDialog.Dispose();
            }
        }

        internal static string SaveFile(string title = "Save a File", string fileType = "All files (*.*)|*.*", string initialDirectory = @"c:\")
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            try
            {
                saveFileDialog.Title = title;
                saveFileDialog.InitialDirectory = initialDirectory;
                saveFileDialog.Filter = fileType;
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.RestoreDirectory = true;

                // The dialog only returns the chosen name; no file is created or written here.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Get the path of specified file
                    return saveFileDialog.FileName;
                }

                return null;
            }
            catch (IOException)
            {
                MessageBox.Show($"Error produced while saving a file", "File Browser Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                saveFileDialog.Dispose();
            }
        }

        internal static string SelectFolder(string title = "Select a Folder", string initialDirectory = @"c:\")
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            try
            {
                //setting options
                folderBrowserDialog.Description = title;                                         //dialog title
                // MyComputer as the root lets the user browse every drive, and SelectedPath
                // preselects initialDirectory inside it.
                folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;              // folder explorer starting location
                folderBrowserDialog.ShowNewFolderButton = true;                                     //unlock create new folder button
                folderBrowserDialog.SelectedPath = initialDirectory;

                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    return folderBrowserDialog.SelectedPath;
                }

                return null;
            }
            catch (IOException)
            {
                MessageBox.Show($"Error produced while browsing or selecting a folder", "Folder Browser Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                folderBrowserDialog.Dispose();
            }
        }

        /// <summary>
        /// Encodes the JSON text as UTF-8 and reads it back as a ProjectSettingsData. The object
        /// built first serves only to supply its type. Through as, a result of another type becomes
        /// null, and malformed JSON throws a SerializationException to the caller.
        /// </summary>
        internal static ProjectSettingsData JsonParseProject(string json)
        {
            ProjectSettingsData outObject = new ProjectSettingsData();
            MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json));

            ProjectSettingsData dataOut = new DataContractJsonSerializer(outObject.GetType()).ReadObject(memoryStream) as ProjectSettingsData;
            memoryStream.Close();

            return dataOut;
        }
    }
}
