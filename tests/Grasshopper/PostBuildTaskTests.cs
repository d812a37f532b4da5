/*
 * Tests the post-build task against a temporary folder through a stub build engine that keeps only
 * error messages. A Release run leaves the built file in place, a Debug run moves it to the
 * replacement path, and a second Debug run, with nothing left to move, must still return true
 * while logging exactly one error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Build.Framework;
using Soltavex.Ape.Grasshopper.BuildTasks;
using Xunit;

namespace Soltavex.Tests.Grasshopper
{
    /// <summary>001's MSBuild task: a Debug build is moved to the replacement path, other builds stay.</summary>
    public class PostBuildTaskTests
    {
        /// <summary>
        /// Minimal engine stub: errors are collected so the test can count them, while messages,
        /// warnings and custom events are dropped.
        /// </summary>
        sealed class Engine : IBuildEngine
        {
            public List<string> Errors { get; } = new List<string>();
            public bool ContinueOnError => false;
            public int LineNumberOfTaskNode => 0;
            public int ColumnNumberOfTaskNode => 0;
            public string ProjectFileOfTaskNode => "";
            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => true;
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public void LogErrorEvent(BuildErrorEventArgs e) => Errors.Add(e.Message);
            public void LogMessageEvent(BuildMessageEventArgs e) { }
            public void LogWarningEvent(BuildWarningEventArgs e) { }
        }

        [Fact]
        public void ADebugBuildIsMovedAndAFailedMoveIsLogged()
        {
            // A GUID-named folder keeps separate runs from sharing files.
            var folder = Path.Combine(Path.GetTempPath(), "postbuild-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string built = Path.Combine(folder, "A.gha"), replacement = Path.Combine(folder, "B.gha");
            File.WriteAllText(built, "gha");
            var engine = new Engine();
            // Every task made here shares one engine, so errors from all runs land in the same
            // list.
            PostBuildTask Task(string config) => new PostBuildTask { BuildEngine = engine, BuildConfig = config, BuildFilePath = built, ReplacementFilePath = replacement };

            Assert.True(Task("Release").Execute());
            Assert.True(File.Exists(built));
            Assert.True(Task("Debug").Execute());
            Assert.False(File.Exists(built));
            Assert.Equal("gha", File.ReadAllText(replacement));
            // The built file is already gone, so this move fails; the single error checked next
            // comes from this run.
            Assert.True(Task("Debug").Execute());
            Assert.Single(engine.Errors);
        }
    }
}
