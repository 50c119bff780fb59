using System;
using System.IO;
using System.Threading;
using BracketMaster.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BracketMaster.Tests
{
    /// <summary>
    /// Starts the app through the Host's setup, on databases built from the shipped SQL in one
    /// temp folder for the whole run.
    /// </summary>
    public static class AppStart
    {
        public static readonly string DataFolder =
            Path.Combine(Path.GetTempPath(), "BracketMaster.Tests." + Environment.ProcessId);

        // The test thread is a pool thread that pumps the app's main thread: with the pool's two
        // threads, database calls that no IsBusy waits for come back after the Host has stopped
        // waiting.
        static AppStart() => ThreadPool.SetMinThreads(16, 16);

        public static Screen Start() => Screen.Start(DataFolder);

        /// <summary>
        /// Takes the actions one by one, failing on any the screen could not take.
        /// </summary>
        public static string Run(this Screen screen, params string[] actions)
        {
            foreach (string action in actions)
            {
                string said = screen.Do(action);
                Assert.True(said == null, said);
            }
            return screen.Render();
        }
    }
}
