using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PocketArcade.Tests
{
    /// <summary>Each test starts on a fresh engine: no objects, time 0, its own data folder; the game's exceptions fail the test.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataRoot;

        protected EngineTest()
        {
            Engine.Reset();
            Engine.Strict = true;
            Engine.Echo = false;
            // Each test gets a new folder, so no save file carries over between tests.
            DataRoot = Path.Combine(Path.GetTempPath(), "PocketArcadeTests", Guid.NewGuid().ToString("N"));
            Application.DataRoot = DataRoot;
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            // Removes the folder along with any save files the test wrote.
            if (Directory.Exists(DataRoot)) Directory.Delete(DataRoot, true);
        }
    }
}
