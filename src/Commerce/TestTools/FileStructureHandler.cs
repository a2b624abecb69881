using System;
using System.IO;
using System.Linq;

namespace EPiServer.Commerce.TestTools
{
    /// <summary>
    /// Handles the creation of the file structure for the purposes of tests. 
    /// 
    /// It can also be used to create a test directory structure.
    /// </summary>
    public class FileStructureHandler
    {
        private DirectoryInfo _directoryRoot;

        /// <summary>
        /// Creates a new file structure instance.
        /// </summary>
        /// <param name="directoryRoot">The root of the directory structure. Note that this cannot be a drive.</param>
        public FileStructureHandler(DirectoryInfo directoryRoot)
        {
            _directoryRoot = directoryRoot;
        }

        /// <summary>
        /// Deletes the base test folder.
        /// </summary>
        public void ClearTestFolder()
        {
            if (_directoryRoot.Exists)
            {
                Directory.Delete(_directoryRoot.FullName, true);
                _directoryRoot = new DirectoryInfo(_directoryRoot.FullName);
            }
        }

        /// <summary>
        /// Creates the file structure based on the <paramref name="testName"/> and <paramref name="dateTime"/>.
        /// </summary>
        /// <param name="testName">The test name.</param>
        /// <param name="dateTime">The message date.</param>
        /// <returns>The file info.</returns>
        public FileInfo CreateFile(string testName, DateTime dateTime)
        {
            if (!_directoryRoot.Exists)
            {
                _directoryRoot.Create();
            }

            DirectoryInfo testDir = _directoryRoot.GetDirectories().FirstOrDefault(d => d.Name.Equals(testName));
            if (testDir == null)
            {
                testDir = _directoryRoot.CreateSubdirectory(testName);
            }

            DirectoryInfo yearDir = testDir.GetDirectories(dateTime.ToString("yyyy")).SingleOrDefault() ?? testDir.CreateSubdirectory(dateTime.ToString("yyyy"));

            var monthDir = yearDir.GetDirectories(dateTime.ToString("MM")).SingleOrDefault() ?? yearDir.CreateSubdirectory(dateTime.ToString("MM"));

            return new FileInfo(Path.Combine(monthDir.FullName, ConstructFileName(dateTime)));
        }

        public string ConstructFileName(DateTime dateTime)
        {
            return string.Format("{0}.xml", dateTime.ToString("yyyyMMddHHmmss"));
        }
    }
}
