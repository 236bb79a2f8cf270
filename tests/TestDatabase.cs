using System;
using System.IO;
using Xunit;

// The tests share one database and the stand-in security's rights: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telerik.Polls.Tests
{
    /// <summary>
    /// The configured providers are built once per application domain, so the tests that use them
    /// share one database file, in a temp folder.
    /// </summary>
    public static class TestDatabase
    {
        static TestDatabase()
        {
            string folder = Path.Combine(Path.GetTempPath(), "polls-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
        }

        /// <summary>A manager of the "sqlite" provider of the tests' configuration.</summary>
        public static PollManager Manager()
        {
            return new PollManager("sqlite");
        }
    }
}
