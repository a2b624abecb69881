/*
 * Checks the smaller unit test helpers: binary and XML round trips in SerializationTester, a type
 * lookup fed by hand or by assembly scan, a case-insensitive context cache, and culture, clock and
 * folder helpers. Each test builds its own helper, though the culture test changes the current
 * thread's cultures.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using EPiServer.Commerce.TestTools;
using EPiServer.Framework.TestTools;
using Xunit;

namespace EPiServer.TestTools.Tests
{
    /// <summary>
    /// Marked serializable, with an implicit parameterless constructor and a public settable
    /// property, so it passes both the binary and the XmlSerializer round trips.
    /// </summary>
    [Serializable]
    public class Sample
    {
        public string Text { get; set; }
    }

    public class HelperTests
    {
        [Fact]
        public void SerializationTester_RoundTripsBinaryAndXml()
        {
            Assert.NotNull(SerializationTester.VerifySerializable(new Sample { Text = "a" }));
            // The generic form takes no instance and is expected to complete without throwing.
            SerializationTester.VerifySerializable<Sample>();
            // An exception survives the binary round trip with its Message intact.
            var error = SerializationTester.BinarySerializeAndDeserialize(new InvalidOperationException("b"));
            Assert.Equal("b", error.Message);

            Assert.Equal("c", SerializationTester.VerifyXmlSerializable(new Sample { Text = "c" }).Text);
            var xml = SerializationTester.XmlSerialize(new Sample { Text = "d" });
            Assert.Equal("d", SerializationTester.XmlDeserialize<Sample>(xml).Text);
            // Deserializing an empty string yields null rather than an exception.
            Assert.Null(SerializationTester.XmlDeserialize<Sample>(""));
        }

        [Fact]
        public void StaticTypeScannerLookup_AddDeleteAndAssemblyScanChangeTheTypes()
        {
            var lookup = new StaticTypeScannerLookup();
            lookup.Add(typeof(string));
            lookup.Add(typeof(int));
            lookup.Delete(typeof(string));
            Assert.Equal(new[] { typeof(int) }, lookup.AllTypes);

            // Scanning the test assembly adds its types, Sample among them, to the type that was
            // added by hand.
            lookup.AddTypesInAssemblyUsingScanType(typeof(Sample).Assembly);
            Assert.Contains(typeof(Sample), lookup);
        }

        [Fact]
        public void TestContextCache_IgnoresCaseAndRemovesOnNull()
        {
            var cache = new TestContextCache();
            cache["Key"] = 1;
            Assert.Equal(1, cache["KEY"]);
            // Assigning null removes the entry, whatever case the key is written in.
            cache["key"] = null;
            Assert.Null(cache["Key"]);
        }

        [Fact]
        public void UnitTestCultureAccessor_SetCultureWinsElseThreadCulture()
        {
            var accessor = new UnitTestCultureAccessor();
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("fr-FR");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
            // With nothing set, the accessor falls back to the thread cultures.
            Assert.Equal("fr-FR", accessor.CurrentCulture.Name);
            Assert.Equal("fr-FR", accessor.CurrentUICulture.Name);

            // Once set, the accessor's own values win over the thread cultures, and the two can
            // differ.
            accessor.CurrentCulture = CultureInfo.GetCultureInfo("sv-SE");
            accessor.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
            Assert.Equal("sv-SE", accessor.CurrentCulture.Name);
            Assert.Equal("de-DE", accessor.CurrentUICulture.Name);
        }

        [Fact]
        public void UnitTestTimeProvider_FixesTimeUntilReset()
        {
            var now = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Local);
            var clock = new UnitTestTimeProvider(now);
            Assert.Equal(now, clock.Now);
            // UtcNow is the fixed local time converted with ToUniversalTime, and RequestTime
            // starts at the same fixed value until it is set.
            Assert.Equal(now.ToUniversalTime(), clock.UtcNow);
            Assert.Equal(now, clock.RequestTime);

            clock.RequestTime = now.AddHours(1);
            Assert.Equal(now.AddHours(1), clock.RequestTime);

            // After Reset both values follow the system clock again, checked loosely to within a
            // minute.
            clock.Reset();
            Assert.True((DateTime.Now - clock.Now).Duration() < TimeSpan.FromMinutes(1));
            Assert.True((DateTime.Now - clock.RequestTime).Duration() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void FileStructureHandler_CreatesDatedFolders()
        {
            var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            var handler = new FileStructureHandler(root);
            var time = new DateTime(2021, 3, 4, 5, 6, 7);

            var file = handler.CreateFile("test", time);
            // The path is the root, then the name, then the year, then the two-digit month, with a
            // file name built from the full timestamp down to seconds and an .xml extension.
            Assert.Equal(Path.Combine(root.FullName, "test", "2021", "03", "20210304050607.xml"), file.FullName);
            Assert.True(file.Directory.Exists);
            // CreateFile makes the folders but not the file itself.
            Assert.False(file.Exists);
            // Calling again with the same time returns the same path and adds no new top-level
            // folder.
            Assert.Equal(file.FullName, handler.CreateFile("test", time).FullName);
            Assert.Single(root.GetDirectories());

            // ClearTestFolder deletes the whole root folder.
            handler.ClearTestFolder();
            Assert.False(Directory.Exists(root.FullName));
        }
    }
}
