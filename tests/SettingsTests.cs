/*
 * Tests how MainForm loads settings from the Config registry key, maps the volume slider to a
 * percentage, and writes settings back on SaveSettings. Each test starts from an absent key, then
 * stores values, builds forms and reads back the registry and Data/Sound/Option.ini to compare.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static Launcher.Tests.FormHelper;

namespace Launcher.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Option.ini is found here after a save, but once the folder is gone a save leaves no
        /// file, so the save test creates the folder first.
        /// </summary>
        private static readonly string SoundDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Sound");

        public SettingsTests()
        {
            // xUnit builds a new instance for every test, so each test begins with the key
            // deleted.
            ClearRegistry();
        }

        [Fact]
        public void LoadingOnOpenShowsDefaultsStoredValuesAndIgnoresOutOfRange()
        {
            using (var form = NewForm())
            {
                Assert.True(Get<CheckBox>(form, "chkWindowMode").Checked);
                Assert.True(Get<CheckBox>(form, "chk32Bit").Checked);
                Assert.Equal(1, Get<ComboBox>(form, "cmbResolution").SelectedIndex);
                Assert.True(Get<CheckBox>(form, "chkMusic").Checked);
                Assert.True(Get<CheckBox>(form, "chkSound").Checked);
                // Volume is shown in 20 percent steps: step 4 reads 80%, step 2 reads 40%.
                Assert.Equal(4, Get<TrackBar>(form, "trackVolume").Value);
                Assert.Equal("80%", Get<Label>(form, "lblVolumeVal").Text);
                // The box is checked here with no ID stored, yet an empty stored ID below unchecks
                // it, so a missing ID and an empty one load differently.
                Assert.True(Get<CheckBox>(form, "chkSaveLogin").Checked);
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                key.SetValue("WindowMode", 0, RegistryValueKind.DWord);
                key.SetValue("Resolution", 3, RegistryValueKind.DWord);
                // ColorDepth 0 shows chk32Bit unchecked, and the save test shows a checked box
                // stored as 1.
                key.SetValue("ColorDepth", 0, RegistryValueKind.DWord);
                key.SetValue("MusicOnOff", 0, RegistryValueKind.DWord);
                key.SetValue("SoundOnOff", 0, RegistryValueKind.DWord);
                key.SetValue("VolumeLevel", 2, RegistryValueKind.DWord);
                key.SetValue("ID", "player1", RegistryValueKind.String);
            }
            using (var form = NewForm())
            {
                Assert.False(Get<CheckBox>(form, "chkWindowMode").Checked);
                Assert.Equal(3, Get<ComboBox>(form, "cmbResolution").SelectedIndex);
                Assert.False(Get<CheckBox>(form, "chk32Bit").Checked);
                Assert.False(Get<CheckBox>(form, "chkMusic").Checked);
                Assert.False(Get<CheckBox>(form, "chkSound").Checked);
                Assert.Equal(2, Get<TrackBar>(form, "trackVolume").Value);
                Assert.Equal("40%", Get<Label>(form, "lblVolumeVal").Text);
                Assert.Equal("player1", Get<TextBox>(form, "txtLogin").Text);
                Assert.True(Get<CheckBox>(form, "chkSaveLogin").Checked);
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                // Only these three values change; the rest stay from the block above. Resolution 9
                // and VolumeLevel 6 are not accepted, and index 1 and step 4 show instead.
                key.SetValue("Resolution", 9, RegistryValueKind.DWord);
                key.SetValue("VolumeLevel", 6, RegistryValueKind.DWord);
                key.SetValue("ID", "", RegistryValueKind.String);
            }
            using (var form = NewForm())
            {
                Assert.Equal(1, Get<ComboBox>(form, "cmbResolution").SelectedIndex);
                Assert.Equal(4, Get<TrackBar>(form, "trackVolume").Value);
                Assert.Equal("80%", Get<Label>(form, "lblVolumeVal").Text);
                Assert.False(Get<CheckBox>(form, "chkSaveLogin").Checked);
            }
        }

        [Fact]
        public void MovingTheVolumeSliderSetsTheLabel()
        {
            using (var form = NewForm())
            {
                // The label follows the slider without any save or reload.
                Get<TrackBar>(form, "trackVolume").Value = 2;
                Assert.Equal("40%", Get<Label>(form, "lblVolumeVal").Text);
            }
        }

        [Fact]
        public void SavingWritesTheRegistryAndOptionIni()
        {
            Directory.CreateDirectory(SoundDir);
            try
            {
                using (var form = NewForm())
                {
                    Get<CheckBox>(form, "chkWindowMode").Checked = false;
                    Get<ComboBox>(form, "cmbResolution").SelectedIndex = 5;
                    Get<CheckBox>(form, "chkMusic").Checked = false;
                    Get<TrackBar>(form, "trackVolume").Value = 3;
                    // The padded login is stored trimmed as player1.
                    Get<TextBox>(form, "txtLogin").Text = "  player1 ";
                    Call(form, "SaveSettings");

                    Assert.Equal(0, Stored("WindowMode"));
                    Assert.Equal(5, Stored("Resolution"));
                    // ColorDepth is 1 because chk32Bit keeps its default checked state.
                    Assert.Equal(1, Stored("ColorDepth"));
                    Assert.Equal(0, Stored("MusicOnOff"));
                    Assert.Equal(1, Stored("SoundOnOff"));
                    Assert.Equal(3, Stored("VolumeLevel"));
                    Assert.Equal("player1", Stored("ID"));
                    // With music off the first ChannelMutes entry is true, and step 3 gives 0.6,
                    // step times 0.2, for the master and every channel volume; the text must match
                    // exactly, tabs and \n breaks included.
                    Assert.Equal("{\n\t\"ChannelMutes\" : [ true, false, false ],\n" +
                        "\t\"ChannelVolumes\" : [ 0.6, 0.6, 0.6 ],\n" +
                        "\t\"MasterMute\" : false,\n" +
                        "\t\"MasterVolume\" : 0.6\n}", File.ReadAllText(Path.Combine(SoundDir, "Option.ini")));

                    Get<CheckBox>(form, "chkSaveLogin").Checked = false;
                    Call(form, "SaveSettings");
                    // With chkSaveLogin unchecked the ID is stored as an empty string rather than
                    // removed.
                    Assert.Equal("", Stored("ID"));

                    Get<CheckBox>(form, "chkSaveLogin").Checked = true;
                    Get<TextBox>(form, "txtLogin").Text = "   ";
                    Call(form, "SaveSettings");
                    // A login of only spaces trims to empty and is stored as empty even with the
                    // box checked.
                    Assert.Equal("", Stored("ID"));
                }
            }
            finally
            {
                // Deleting Data here keeps later runs from finding a leftover Option.ini.
                Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"), true);
            }

            using (var form = NewForm())
            {
                Get<TrackBar>(form, "trackVolume").Value = 1;
                Call(form, "SaveSettings");
                Assert.Equal(1, Stored("VolumeLevel"));
                // Without the Data/Sound folder the registry is still written but no Option.ini is
                // made.
                Assert.False(File.Exists(Path.Combine(SoundDir, "Option.ini")));
            }
        }
    }
}
