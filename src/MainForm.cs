/*
 * Builds a fixed-size WinForms launcher window that edits game options, saves them and starts the
 * game executable. The constructor builds the controls, then LoadSettings fills them from per-user
 * registry values, so any stored value overrides the control default. A TCP probe of the game
 * server reports its result back to the banner label through BeginInvoke. SaveSettings writes the
 * same registry values, plus an Option.ini of audio settings when the Data\Sound folder exists.
 * The start button saves before it launches main.exe from the launcher's own folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MuLauncher
{
    public class MainForm : Form
    {
        /// <summary>
        /// Opened under HKEY_CURRENT_USER; LoadSettings only reads it, SaveSettings creates it if
        /// absent, and both must use the same value names.
        /// </summary>
        private const string REG_KEY = "Software\\Webzen\\Mu\\Config";
        /// <summary>
        /// Default host for the status probe, used only when the LAUNCHER_SERVER_IP environment
        /// variable is not set.
        /// </summary>
        private const string SERVER_IP = "203.0.113.10";
        private const int SERVER_PORT = 44405;

        // UI Controls
        private CheckBox chkWindowMode;
        /// <summary>
        /// Its selected index, not the text, is stored as "Resolution", so reordering or inserting
        /// items changes which entry a stored index selects.
        /// </summary>
        private ComboBox cmbResolution;
        private CheckBox chk32Bit;
        private CheckBox chkMusic;
        private CheckBox chkSound;
        /// <summary>
        /// Volume runs in six steps, 0 to 5; the label shows step times 20, so 4 reads as 80%.
        /// </summary>
        private TrackBar trackVolume;
        private Label lblVolumeVal;
        private TextBox txtLogin;
        /// <summary>
        /// When unchecked, SaveSettings stores an empty ID instead of the typed login.
        /// </summary>
        private CheckBox chkSaveLogin;
        private Label lblServerStatus;
        private Button btnStartGame;
        private Button btnSave;
        private Button btnWebsite;
        private Button btnExit;

        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        public MainForm()
        {
            // Must run before LoadSettings, which writes into the controls created here.
            InitializeComponent();
            LoadSettings();
            // The server check runs on a pool thread, so opening the form does not wait on the
            // network. It starts on Load, once the window exists to take its result.
            this.Load += (s, e) => CheckServerOnlineAsync();
        }

        private void InitializeComponent()
        {
            this.Text = "Mu Online Season 14 — Launcher Oficial & Configurações";
            this.Size = new Size(520, 580);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.BackColor = Color.FromArgb(15, 20, 29);
            this.ForeColor = Color.FromArgb(226, 232, 240);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);

            // Banner Panel
            Panel pnlBanner = new Panel { Location = new Point(0, 0), Size = new Size(520, 80), BackColor = Color.FromArgb(10, 14, 22) };
            Label lblTitle = new Label
            {
                Text = "MU ONLINE SEASON 14",
                Location = new Point(20, 12),
                Size = new Size(350, 28),
                Font = new Font("Segoe UI", 16F, FontStyle.Bold),
                ForeColor = Color.FromArgb(245, 158, 11)
            };
            Label lblSub = new Label
            {
                Text = "Configurações de Gráficos, Áudio e Inicialização",
                Location = new Point(22, 42),
                Size = new Size(350, 20),
                Font = new Font("Segoe UI", 8.5F, FontStyle.Regular),
                ForeColor = Color.FromArgb(148, 163, 184)
            };
            lblServerStatus = new Label
            {
                Text = "🟡 Verificando Servidor...",
                Location = new Point(340, 25),
                Size = new Size(160, 30),
                TextAlign = ContentAlignment.MiddleRight,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(234, 179, 8)
            };
            pnlBanner.Controls.Add(lblTitle);
            pnlBanner.Controls.Add(lblSub);
            pnlBanner.Controls.Add(lblServerStatus);
            this.Controls.Add(pnlBanner);

            int y = 95;

            // GROUP: Video Settings
            GroupBox grpVideo = new GroupBox
            {
                Text = "🖥️ Configurações de Vídeo e Janela",
                Location = new Point(20, y),
                Size = new Size(465, 125),
                ForeColor = Color.FromArgb(245, 158, 11),
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };

            chkWindowMode = new CheckBox
            {
                Text = "Modo Janela (Window Mode)",
                Location = new Point(20, 28),
                Size = new Size(220, 24),
                ForeColor = Color.FromArgb(241, 245, 249),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                Checked = true
            };

            Label lblRes = new Label
            {
                Text = "Resolução da Tela:",
                Location = new Point(20, 62),
                Size = new Size(125, 22),
                ForeColor = Color.FromArgb(203, 213, 225),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular)
            };

            cmbResolution = new ComboBox
            {
                Location = new Point(150, 58),
                Size = new Size(280, 25),
                DropDownStyle = ComboBoxStyle.DropDownList,
                BackColor = Color.FromArgb(30, 41, 59),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9F, FontStyle.Regular)
            };
            cmbResolution.Items.AddRange(new object[] {
                "640 x 480 (Modo Clássico Retro)",
                "800 x 600 (Recomendado para Winlator / Celular)",
                "1024 x 768 (Padrão 4:3)",
                "1280 x 1024 (5:4)",
                "1366 x 768 (Notebooks 16:9)",
                "1440 x 900 (Widescreen 16:10)",
                "1600 x 900 (HD+ 16:9)",
                "1680 x 1050 (16:10)",
                "1920 x 1080 (Full HD 16:9)"
            });
            cmbResolution.SelectedIndex = 1; // Default: 800x600

            chk32Bit = new CheckBox
            {
                Text = "Cores em 32-bit (Qualidade Máxima de Texturas)",
                Location = new Point(20, 92),
                Size = new Size(350, 24),
                ForeColor = Color.FromArgb(241, 245, 249),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                Checked = true
            };

            grpVideo.Controls.Add(chkWindowMode);
            grpVideo.Controls.Add(lblRes);
            grpVideo.Controls.Add(cmbResolution);
            grpVideo.Controls.Add(chk32Bit);
            this.Controls.Add(grpVideo);

            // GROUP: Audio Settings
            GroupBox grpAudio = new GroupBox
            {
                Text = "🔊 Configurações de Áudio",
                Location = new Point(20, y + 135),
                Size = new Size(465, 105),
                ForeColor = Color.FromArgb(245, 158, 11),
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };

            chkMusic = new CheckBox
            {
                Text = "Música de Fundo (BGM)",
                Location = new Point(20, 26),
                Size = new Size(180, 24),
                ForeColor = Color.FromArgb(241, 245, 249),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                Checked = true
            };

            chkSound = new CheckBox
            {
                Text = "Efeitos Sonoros (SFX)",
                Location = new Point(220, 26),
                Size = new Size(180, 24),
                ForeColor = Color.FromArgb(241, 245, 249),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                Checked = true
            };

            Label lblVol = new Label
            {
                Text = "Volume Geral:",
                Location = new Point(20, 62),
                Size = new Size(95, 22),
                ForeColor = Color.FromArgb(203, 213, 225),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular)
            };

            trackVolume = new TrackBar
            {
                Location = new Point(120, 58),
                Size = new Size(270, 35),
                Minimum = 0,
                Maximum = 5,
                Value = 4,
                TickStyle = TickStyle.None
            };
            trackVolume.ValueChanged += (s, e) => {
                lblVolumeVal.Text = (trackVolume.Value * 20) + "%";
            };

            lblVolumeVal = new Label
            {
                Text = "80%",
                Location = new Point(395, 62),
                Size = new Size(50, 22),
                ForeColor = Color.FromArgb(245, 158, 11),
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };

            grpAudio.Controls.Add(chkMusic);
            grpAudio.Controls.Add(chkSound);
            grpAudio.Controls.Add(lblVol);
            grpAudio.Controls.Add(trackVolume);
            grpAudio.Controls.Add(lblVolumeVal);
            this.Controls.Add(grpAudio);

            // GROUP: Login Registry Settings
            GroupBox grpLogin = new GroupBox
            {
                Text = "👤 Lembrar Conta / Login",
                Location = new Point(20, y + 250),
                Size = new Size(465, 80),
                ForeColor = Color.FromArgb(245, 158, 11),
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };

            Label lblLogin = new Label
            {
                Text = "Seu Login (ID):",
                Location = new Point(20, 32),
                Size = new Size(100, 22),
                ForeColor = Color.FromArgb(203, 213, 225),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular)
            };

            txtLogin = new TextBox
            {
                Location = new Point(120, 28),
                Size = new Size(160, 25),
                BackColor = Color.FromArgb(30, 41, 59),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9.5F, FontStyle.Regular)
            };

            chkSaveLogin = new CheckBox
            {
                Text = "Lembrar no Jogo",
                Location = new Point(300, 30),
                Size = new Size(150, 24),
                ForeColor = Color.FromArgb(241, 245, 249),
                Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                Checked = true
            };

            grpLogin.Controls.Add(lblLogin);
            grpLogin.Controls.Add(txtLogin);
            grpLogin.Controls.Add(chkSaveLogin);
            this.Controls.Add(grpLogin);

            // Action Buttons
            btnStartGame = new Button
            {
                Text = "⚔️ INICIAR MU ONLINE",
                Location = new Point(20, y + 345),
                Size = new Size(280, 52),
                BackColor = Color.FromArgb(16, 185, 129),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 12F, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnStartGame.FlatAppearance.BorderSize = 0;
            btnStartGame.Click += BtnStartGame_Click;

            btnSave = new Button
            {
                Text = "💾 Salvar",
                Location = new Point(310, y + 345),
                Size = new Size(80, 52),
                BackColor = Color.FromArgb(30, 41, 59),
                ForeColor = Color.FromArgb(245, 158, 11),
                Font = new Font("Segoe UI", 9.5F, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnSave.FlatAppearance.BorderColor = Color.FromArgb(245, 158, 11);
            btnSave.Click += (s, e) => {
                SaveSettings();
                MessageBox.Show("Configurações salvas com sucesso!", "Mu Online Season 14", MessageBoxButtons.OK, MessageBoxIcon.Information);
            };

            btnWebsite = new Button
            {
                Text = "🌐 Site / Painel",
                Location = new Point(400, y + 345),
                Size = new Size(85, 52),
                BackColor = Color.FromArgb(30, 41, 59),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnWebsite.FlatAppearance.BorderColor = Color.FromArgb(71, 85, 105);
            btnWebsite.Click += (s, e) => {
                try { System.Diagnostics.Process.Start("http://203.0.113.10"); } catch { }
            };

            this.Controls.Add(btnStartGame);
            this.Controls.Add(btnSave);
            this.Controls.Add(btnWebsite);

            Label lblFooter = new Label
            {
                Text = "IP: 203.0.113.10 | Season 14 Ep 2 Sem Reset | Compatível com PC e Winlator Mobile",
                Location = new Point(20, y + 410),
                Size = new Size(465, 20),
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 7.8F, FontStyle.Regular),
                ForeColor = Color.FromArgb(100, 116, 139)
            };
            this.Controls.Add(lblFooter);
        }

        /// <summary>
        /// Applies each registry value only when present; a missing key or value keeps the defaults
        /// from InitializeComponent. Any exception, such as a non-numeric value in Convert.ToInt32,
        /// is swallowed, and values applied before it stay applied.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_KEY))
                {
                    if (key != null)
                    {
                        object valWin = key.GetValue("WindowMode");
                        if (valWin != null)
                        {
                            chkWindowMode.Checked = (Convert.ToInt32(valWin) != 0);
                        }

                        object valRes = key.GetValue("Resolution");
                        if (valRes != null)
                        {
                            int resIndex = Convert.ToInt32(valRes);
                            // An out-of-range index is ignored and the current selection stays.
                            if (resIndex >= 0 && resIndex < cmbResolution.Items.Count)
                            {
                                cmbResolution.SelectedIndex = resIndex;
                            }
                        }

                        object valColor = key.GetValue("ColorDepth");
                        if (valColor != null)
                        {
                            chk32Bit.Checked = (Convert.ToInt32(valColor) != 0);
                        }

                        object valMusic = key.GetValue("MusicOnOff");
                        if (valMusic != null)
                        {
                            chkMusic.Checked = (Convert.ToInt32(valMusic) != 0);
                        }

                        object valSound = key.GetValue("SoundOnOff");
                        if (valSound != null)
                        {
                            chkSound.Checked = (Convert.ToInt32(valSound) != 0);
                        }

                        object valVol = key.GetValue("VolumeLevel");
                        if (valVol != null)
                        {
                            int vol = Convert.ToInt32(valVol);
                            if (vol >= 0 && vol <= 5)
                            {
                                trackVolume.Value = vol;
                                // Setting Value fires ValueChanged only when the value changes, so
                                // the label is also set directly for the case where the stored
                                // step equals the current one.
                                lblVolumeVal.Text = (vol * 20) + "%";
                            }
                        }

                        object valID = key.GetValue("ID");
                        if (valID != null)
                        {
                            txtLogin.Text = valID.ToString();
                            // SaveSettings stores "" when the login is not kept, so that case
                            // reloads with the box unchecked.
                            chkSaveLogin.Checked = !string.IsNullOrEmpty(txtLogin.Text);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the registry values first, then the audio file; an error in either is shown as a
        /// warning instead of being thrown.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REG_KEY))
                {
                    if (key != null)
                    {
                        key.SetValue("WindowMode", chkWindowMode.Checked ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("Resolution", cmbResolution.SelectedIndex, RegistryValueKind.DWord);
                        key.SetValue("ColorDepth", chk32Bit.Checked ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("MusicOnOff", chkMusic.Checked ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("SoundOnOff", chkSound.Checked ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("VolumeLevel", trackVolume.Value, RegistryValueKind.DWord);

                        if (chkSaveLogin.Checked && !string.IsNullOrWhiteSpace(txtLogin.Text))
                        {
                            // Stored trimmed, so "  hero " reloads as "hero".
                            key.SetValue("ID", txtLogin.Text.Trim(), RegistryValueKind.String);
                        }
                        else
                        {
                            // Empty rather than deleted, so the value stays present and
                            // LoadSettings clears the box on next start.
                            key.SetValue("ID", "", RegistryValueKind.String);
                        }
                    }
                }

                // Write Option.ini with the audio settings
                string gameDir = AppDomain.CurrentDomain.BaseDirectory;
                string soundDir = Path.Combine(gameDir, "Data", "Sound");
                string optPath = Path.Combine(soundDir, "Option.ini");
                // The folder is never created; without it only the registry is updated.
                if (Directory.Exists(soundDir))
                {
                    bool bgmMuted = !chkMusic.Checked;
                    bool sfxMuted = !chkSound.Checked;
                    // Step 3 gives 0.6, step 5 gives 1.0.
                    double masterVol = Math.Round(trackVolume.Value / 5.0, 1); // 0.0 to 1.0
                    // Invariant culture keeps a dot as decimal separator; under a comma locale
                    // "0,8" would break the JSON-style numbers.
                    string volStr = masterVol.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);

                    // bool.ToString gives "True"/"False", hence ToLower for JSON literals. The
                    // mute array holds music, sound and a third channel that is always false;
                    // MasterMute is true only when both are muted. With music off, sound on and
                    // step 4 the output is [ true, false, false ], every volume 0.8.
                    string json = "{\n\t\"ChannelMutes\" : [ " + bgmMuted.ToString().ToLower() + ", " + sfxMuted.ToString().ToLower() + ", false ],\n" +
                        "\t\"ChannelVolumes\" : [ " + volStr + ", " + volStr + ", " + volStr + " ],\n" +
                        "\t\"MasterMute\" : " + (bgmMuted && sfxMuted).ToString().ToLower() + ",\n" +
                        "\t\"MasterVolume\" : " + volStr + "\n}";
                    File.WriteAllText(optPath, json);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao salvar configurações: " + ex.Message, "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Saves first so the game starts with the values on screen, then starts main.exe with the
        /// launcher's folder as working directory and exits; if the start throws, the launcher
        /// stays open.
        /// </summary>
        private void BtnStartGame_Click(object sender, EventArgs e)
        {
            SaveSettings();

            // The folder of the launcher's own executable, so the launcher must sit beside
            // main.exe.
            string gameDir = AppDomain.CurrentDomain.BaseDirectory;
            string gameExe = Path.Combine(gameDir, "main.exe");

            if (File.Exists(gameExe))
            {
                try
                {
                    var psi = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = gameExe,
                        WorkingDirectory = gameDir
                    };
                    System.Diagnostics.Process.Start(psi);
                    Application.Exit();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Não foi possível iniciar main.exe: " + ex.Message, "Erro ao iniciar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("O arquivo 'main.exe' não foi encontrado na mesma pasta do Launcher!\n\nCertifique-se de colocar o Launcher.exe dentro da pasta do jogo Mu Online.", "Arquivo não encontrado", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void CheckServerOnlineAsync()
        {
            // Runs on a pool thread so the blocking wait below does not freeze the window.
            ThreadPool.QueueUserWorkItem(delegate {
                bool isOnline = false;
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        var result = client.BeginConnect(Environment.GetEnvironmentVariable("LAUNCHER_SERVER_IP") ?? SERVER_IP, SERVER_PORT, null, null);
                        // Waits at most 1800 ms; a slower or refused connection counts as offline,
                        // and disposing the client abandons the pending attempt.
                        var success = result.AsyncWaitHandle.WaitOne(1800);
                        if (success && client.Connected)
                        {
                            // Completes the asynchronous connect; an exception here lands in the
                            // catch and leaves isOnline false.
                            client.EndConnect(result);
                            isOnline = true;
                        }
                    }
                }
                catch { }

                // Label changes must happen on the UI thread; BeginInvoke needs the form's handle,
                // which exists once Load has fired.
                this.BeginInvoke((Action)delegate {
                    if (isOnline)
                    {
                        lblServerStatus.Text = "🟢 Servidor Online";
                        lblServerStatus.ForeColor = Color.FromArgb(16, 185, 129);
                    }
                    else
                    {
                        lblServerStatus.Text = "🔴 Servidor Offline";
                        lblServerStatus.ForeColor = Color.FromArgb(239, 68, 68);
                    }
                });
            });
        }
    }
}
