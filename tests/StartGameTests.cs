/*
 * Clicking start should save settings, shown by the default VolumeLevel 4 in the registry, and run
 * main.exe with the launcher's folder as its working directory, which started.txt records.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;
using static Launcher.Tests.FormHelper;

namespace Launcher.Tests
{
    public class StartGameTests
    {
        [Fact]
        public void StartButtonSavesAndRunsMainExeInTheLaunchersFolder()
        {
            ClearRegistry();
            string gameDir = AppDomain.CurrentDomain.BaseDirectory;
            string startedFile = Path.Combine(gameDir, "started.txt");
            File.Delete(startedFile);

            using (var form = NewForm())
            {
                Call(form, "BtnStartGame_Click", null, EventArgs.Empty);
            }

            Assert.Equal(4, Stored("VolumeLevel"));
            // Waits at most ten seconds, in 100 ms polls, for the file.
            for (int i = 0; i < 100 && !File.Exists(startedFile); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(200);
            Assert.Equal(Path.GetFullPath(gameDir).TrimEnd('/'), File.ReadAllText(startedFile).TrimEnd('/'));
        }
    }
}
