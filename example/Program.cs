using System;
using System.IO;
using EPiServer.Commerce.TestTools;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "TestToolsExample"));
            var files = new FileStructureHandler(root);
            foreach (var testName in new[] { "FirstTest", "SecondTest" })
            {
                Console.WriteLine(files.CreateFile(testName, DateTime.Now).FullName);
            }
        }
    }
}
