/*
 * Gives the launcher tests a common way to reset the current user's Config registry key, build a
 * MainForm, reach its private fields and methods by name, and read back stored values. The
 * assembly attribute runs the tests one at a time, so tests that share this registry key and
 * folder cannot interleave.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using MuLauncher;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    // Builds a MainForm as Main does, from an empty REG_KEY, with the server check pointed at
    // this machine, and reaches its private members by reflection.
    internal static class FormHelper
    {
        public const string RegKey = "Software\\Webzen\\Mu\\Config";

        public static void ClearRegistry()
        {
            // Passing false makes a missing key a no-op instead of an error.
            Registry.CurrentUser.DeleteSubKeyTree(RegKey, false);
        }

        public static MainForm NewForm()
        {
            Environment.SetEnvironmentVariable("LAUNCHER_SERVER_IP", "127.0.0.1");
            return new MainForm();
        }

        public static T Get<T>(MainForm form, string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Call(MainForm form, string name, params object[] args)
        {
            typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        public static object Stored(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKey))
            {
                return key.GetValue(name);
            }
        }
    }
}
