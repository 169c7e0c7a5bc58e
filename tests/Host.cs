// Test host: each test starts from an empty engine in a fresh working directory (so settings.cfg,
// gp.lock, Input.json and Output.json are the test's own), and can read back what was logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class Host : IDisposable
    {
        protected readonly string Dir;
        protected readonly List<string> Log = new List<string>();
        readonly string previousDir = Directory.GetCurrentDirectory();

        protected Host()
        {
            Dir = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
            Application.dataPath = null;
            Engine.Reset();
            Debug.logged += OnLog;
        }

        void OnLog(string message, LogType type) => Log.Add(type + ": " + message);

        protected bool Logged(string part) => Log.Exists(l => l.Contains(part));

        public void Dispose()
        {
            // The program ends as a player does: OnApplicationQuit stops the scripts' threads.
            if (Engine.Running) { Application.Quit(); Engine.StepUntil(() => !Engine.Running, 10f); }
            Debug.logged -= OnLog;
            Engine.Reset();
            Directory.SetCurrentDirectory(previousDir);
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
