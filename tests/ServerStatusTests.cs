/*
 * Checks the server status label once with a loopback listener and once without. ShownStatus opens
 * a fresh form, pumps messages while the label still contains Verificando, for at most five
 * seconds, and returns the text it then shows.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
using static Launcher.Tests.FormHelper;

namespace Launcher.Tests
{
    public class ServerStatusTests
    {
        private static string ShownStatus()
        {
            ClearRegistry();
            using (var form = NewForm())
            {
                form.Show();
                Label status = Get<Label>(form, "lblServerStatus");
                DateTime until = DateTime.Now.AddSeconds(5);
                while (status.Text.Contains("Verificando") && DateTime.Now < until)
                {
                    // DoEvents runs queued UI work, which is where the label changes.
                    Application.DoEvents();
                }
                return status.Text;
            }
        }

        [Fact]
        public void StatusTurnsOnlineWhenTheServerAnswers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 44405);
            listener.Start();
            try
            {
                Assert.Equal("🟢 Servidor Online", ShownStatus());
            }
            finally
            {
                // Stopping in finally frees the port even when the assertion fails.
                listener.Stop();
            }
        }

        [Fact]
        public void StatusTurnsOfflineWhenNothingListens()
        {
            Assert.Equal("🔴 Servidor Offline", ShownStatus());
        }
    }
}
