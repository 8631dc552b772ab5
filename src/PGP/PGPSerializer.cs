/*
 * Saves and loads PGPTemplate objects as XML files in one custom content folder, each path being
 * that folder, the caller's file name and ".xml". Both SaveNew and Load first create the folder if
 * it is missing. Load returns null and logs a message when the file does not exist.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace PGP
{
    public class PGPSerializer : MonoBehaviour
    {
        // Only tracks the templates, but stores them in the custom content directory
        string fileType = ".xml";
        /// <summary>
        /// Computed once when each instance is created; every path is this value followed by the
        /// file name and fileType.
        /// </summary>
        string directoryFullPath = Util.getCustomContentPath("Battle Templates/");

        public void SaveNew(string fileName, PGPTemplate template)
        {
            CreateDirectoryIfNonexistent();
            // Use XML serializer
            System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(PGPTemplate));
            TextWriter w = new StreamWriter(directoryFullPath + fileName + fileType);
            // The serializer writes to the writer's underlying stream rather than through the
            // TextWriter, and closing w afterwards closes that stream as well.
            s.Serialize(((StreamWriter)w).BaseStream, template);
            w.Close();
        }

        public PGPTemplate Load(string fileName)
        {
            PGPTemplate output = null;
            CreateDirectoryIfNonexistent();
            if (File.Exists(directoryFullPath + fileName + fileType))
            {
                // Use XML serializer
                System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(PGPTemplate));
                TextReader r = new StreamReader(directoryFullPath + fileName + fileType);
                // While the template is read, DTDs are rejected and no external resources are
                // resolved.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                output = (PGPTemplate)s.Deserialize(XmlReader.Create(((StreamReader)r).BaseStream, settings));
                r.Close();
            }
            else
            {
                Logger.Log("(PGP Template) '" + directoryFullPath + fileName + fileType + "' was not found. Please check the directory and spelling.");
            }
            // Stays null when the file was not found, so callers must check the result before
            // using it.
            return output;
        }

        void CreateDirectoryIfNonexistent()
        {
            //create main save directory if none present
            if (!Directory.Exists(directoryFullPath))
            {
                Directory.CreateDirectory(directoryFullPath);
            }
        }
    }
}
