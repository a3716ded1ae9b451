using System;
using System.IO;

namespace GarviTor.Connect.Tests
{
    /// <summary>
    /// Gives each test a temporary folder of its own, deleted after the test.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        /// <summary>
        /// Each test gets a uniquely named folder, so tests running in parallel never share one.
        /// </summary>
        protected string Folder { get; } = Directory.CreateTempSubdirectory("garvitor-connect-tests").FullName;

        public void Dispose() => Directory.Delete(Folder, true);
    }
}
