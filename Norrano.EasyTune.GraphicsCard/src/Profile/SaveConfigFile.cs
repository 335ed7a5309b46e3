/*
 * Stores numbered graphics card profiles as XML files in a hidden Profile folder beside the
 * assembly holding this code, each named gpucfg plus the index, for example gpucfg3.xml.
 * SaveConfigFile works out and creates that folder in its constructor and offers existence checks,
 * deletion and path lookup by index. GraphicsCardConfigFile adds Write and Read, which serialize
 * and deserialize GraphicsCardConfigData with XmlSerializer. Every operation builds its path
 * through RetrieveFilePath, which yields an empty path unless WorkDirectory is rooted. Given an
 * empty path, each caller does nothing or returns false or empty.
 */
using System;
using System.Xml.Serialization;
using Norrano.EasyTune.GraphicsCard.Profile;
using IOPath = System.IO.Path;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace Norrano.EasyTune.GraphicsCard.Profile
{
    public class SaveConfigFile
    {
        protected const string  STR_FOLDER_NAME = "Profile";
        protected const string  STR_EXTENSION_NAME = "xml";
        protected const string  STR_PREFIX_NAME = "gpucfg";

        /// <summary>
        /// The folder is created during construction, so building either class touches the file
        /// system. Construction can throw if that location cannot be written.
        /// </summary>
        public SaveConfigFile()
        {
            RetrieveDirectory(true, out string strPath);
            WorkDirectory = strPath;
            CreateWorkDirectory(strPath);
        }

        /// <summary>
        /// The setter is public. Pointing WorkDirectory at a relative path makes every later lookup
        /// yield an empty path.
        /// </summary>
        public string WorkDirectory {get;set;}

        public bool IsDirectoryExist()
        {
            return Directory.Exists(WorkDirectory);
        }
        
        /// <summary>
        /// Returns false both when the file is missing and when no path can be formed.
        /// </summary>
        public virtual bool IsExist(int index)
        {
            bool bSave = false;
            RetrieveFilePath(index, WorkDirectory, STR_PREFIX_NAME, STR_EXTENSION_NAME, out string filePath);

            if (string.IsNullOrEmpty(filePath))
            {
                return bSave;
            }

            bSave = File.Exists(filePath);
            return bSave;
        }

        /// <summary>
        /// A missing file is skipped quietly rather than treated as an error.
        /// </summary>
        public virtual void Delete(int index)
        {
            RetrieveFilePath(index, WorkDirectory, STR_PREFIX_NAME, STR_EXTENSION_NAME, out string filePath);

            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                return;
            }

            File.Delete(filePath);
        }

        public virtual void GetFilePath(int index, out string pFilePath)
        {
            pFilePath = string.Empty;
            RetrieveFilePath(index, WorkDirectory, STR_PREFIX_NAME, STR_EXTENSION_NAME, out string filePath);

            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            pFilePath = filePath;
        }

        /// <summary>
        /// Only a folder this method creates is marked hidden; an existing folder keeps its
        /// attributes.
        /// </summary>
        protected void CreateWorkDirectory(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
            {
                return;
            }
            DirectoryInfo directory = Directory.CreateDirectory(directoryPath);
            directory.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(directoryPath));
        }

        /// <summary>
        /// The index is formatted as it is: 0 gives gpucfg0.xml and -1 gives gpucfg-1.xml. There is
        /// no range check.
        /// </summary>
        protected virtual void RetrieveFilePath(int index, string directoryPath, string prefixToken, string extensionName, out string pNewFilePath)
        {
            string newFileName = string.Empty;
            pNewFilePath = string.Empty;

            if (!IOPath.IsPathRooted(directoryPath))
            {
                return;
            }

            newFileName = string.Format("{0}{1}.{2}", prefixToken, index, extensionName);
            pNewFilePath = IOPath.Combine(directoryPath, newFileName);
        }

        /// <summary>
        /// true uses the location of this assembly and false the process's main executable; the
        /// result is that file's folder plus Profile. For example, C:\App\Tuner.dll gives
        /// C:\App\Profile.
        /// </summary>
        protected void RetrieveDirectory(bool bFromReferencedDLL, out string  pNewDirectory)
        {
            pNewDirectory = Directory.GetCurrentDirectory();

            string currentPath;
            if (bFromReferencedDLL)
            {
                currentPath = Assembly.GetExecutingAssembly().Location;
            }
            else
            {
                currentPath = Process.GetCurrentProcess().MainModule.FileName;
            }

            string newDirPath = IOPath.GetDirectoryName(currentPath);
            pNewDirectory = IOPath.Combine(newDirPath, STR_FOLDER_NAME);
        }
    }

    public class GraphicsCardConfigFile : SaveConfigFile
    {
        public GraphicsCardConfigFile()
        {
        }

        public void Write(int profileIndex, ref GraphicsCardConfigData newProfileData)
        {
            RetrieveFilePath(profileIndex, WorkDirectory, STR_PREFIX_NAME, STR_EXTENSION_NAME, out string filePath);
            WriteConfigFile(filePath, ref newProfileData);
        }

        /// <summary>
        /// On an empty path or a missing file, newProfileData is left as passed in. On success it
        /// is replaced by a newly deserialized object rather than filled in.
        /// </summary>
        public void Read(int profileIndex, ref GraphicsCardConfigData newProfileData)
        {
            RetrieveFilePath(profileIndex, WorkDirectory, STR_PREFIX_NAME, STR_EXTENSION_NAME, out string filePath);
            ReadConfigFile(filePath, ref newProfileData);
        }

        private void WriteConfigFile(string fileName, ref GraphicsCardConfigData newProfileData)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            string currentPath;
            string strFilePath = fileName;
            // A relative name is resolved against the Profile folder beside this assembly.
            if (!IOPath.IsPathRooted(strFilePath))
            {
                RetrieveDirectory(true, out currentPath);
                strFilePath = IOPath.Combine(currentPath, fileName);
            }

            // Recreates the folder, hidden, if it was removed after construction.
            currentPath = IOPath.GetDirectoryName(strFilePath);
            if (!Directory.Exists(currentPath))
            {
                CreateWorkDirectory(currentPath);
            }

            // The old file is deleted first because FileMode.OpenOrCreate does not truncate.
            // Otherwise, writing over a longer file would leave its tail after the new XML.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // Failures from the stream or the serializer reach the caller of Write.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GraphicsCardConfigData));
                using (FileStream fileStream = new FileStream(strFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                {
                    serializer.Serialize(fileStream, newProfileData);
                }
            }
            catch
            {
                throw;
            }
        }

        private void ReadConfigFile(string fileName, ref GraphicsCardConfigData newProfileData)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            if (!File.Exists(fileName))
            {
                return;
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GraphicsCardConfigData));
                using (StreamReader streamReader = new StreamReader(fileName))
                {
                    // Malformed XML makes Deserialize throw InvalidOperationException, which
                    // reaches the caller of Read.
                    newProfileData = (GraphicsCardConfigData)serializer.Deserialize(streamReader);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
