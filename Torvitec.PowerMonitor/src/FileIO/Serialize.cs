/*
 * Reads and writes XML files holding a list of any element type through XmlSerializer, and reports
 * failures only to the log rather than throwing. DeserializeObject returns null both when the file
 * is absent and when reading fails, so a caller cannot tell these cases apart. SerializeObject
 * writes the list to filename plus ".tmp" and then moves that file over the target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Torvitec.Common.Logger;
using System.Text;

namespace FileIO
{
    /// <summary>
    /// Has no members; it exists only as the type argument for Log, because a static class such as
    /// Serialize cannot be used as a type argument.
    /// </summary>
    public class SerializeCls
    {
    }

    public static class Serialize
    {
        public static List<T> DeserializeObject<T>(string filename)
        {
            try
            {
                // A missing file yields null, not an empty list.
                if (!File.Exists(filename)) return null;
                XmlSerializer serializer = new XmlSerializer(typeof(List<T>));
                using (Stream stream = new FileStream(filename, FileMode.Open))
                {
                    return (List<T>)serializer.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Log<SerializeCls>.Error(string.Format("DeserializeObject Error: {0}", ex)); 
                return null;
            }
         }

        /// <summary>
        /// Errors are logged and swallowed, so the caller gets no signal that the write failed.
        /// The data is written to a temporary file first, and the existing file is replaced only
        /// after writing succeeds.
        /// </summary>
        public static void SerializeObject<T>(List<T> listObjects, string filename)
        {
            XmlWriter writer = null;
            string tempFile = filename + ".tmp";
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<T>));
                writer = new XmlTextWriter(new FileStream(tempFile, FileMode.Create), Encoding.Unicode);
                xmlSerializer.Serialize(writer, listObjects);
                // The writer has to be closed before Replace or Move, because its open stream
                // still holds the temp file; setting it to null keeps the finally block from
                // closing it twice.
                writer.Close();
                writer = null;
                // Passing null as the backup path means no backup copy of the old file is kept.
                if (File.Exists(filename)) File.Replace(tempFile, filename, null);
                else File.Move(tempFile, filename);
            }
            catch (Exception ex)
            {
                Log<SerializeCls>.Error(string.Format("SerializeObject Error: {0}", ex));
            }
            finally
            {
                if (writer != null) writer.Close();
                // After a successful swap the temp file is already gone, and File.Delete does
                // nothing for a missing file; after a failure this removes the partial output.
                try { File.Delete(tempFile); } catch (Exception) { }
            }
        }
    }
}
