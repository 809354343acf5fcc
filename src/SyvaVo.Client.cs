/*
 * Runs the main window: it pairs this PC with a web account, keeps that pairing alive and relays
 * market data to the server. On load it checks a device token saved in the per-user config file.
 * If no token works, it asks the server for a pairing code and polls every 2 seconds until the
 * site approves it, then stores the returned token. Once paired, a background heartbeat starts the
 * packet sniffer with that token and revalidates it every 4 seconds, and unpairs only after
 * repeated 401 or 403 replies. Closing the window hides it to the tray. Restore messages and
 * custom links that reach HandleIpcMessage can reopen the window, fill in a code or disconnect.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Web;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;

namespace DravoMex
{
    public partial class MainWindow : Window
    {
        private const string DefaultServer = "https://syvavo.example";
        /// <summary>
        /// One client serves every server call, and each request fails after 8 seconds. During
        /// validation that timeout lands in the catch and counts as a transient error, not a
        /// revocation.
        /// </summary>
        private readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
        /// <summary>
        /// Per-user folder under roaming application data. The config.json inside it holds the
        /// device token, the server and the chosen language.
        /// </summary>
        private readonly string configDir;
        private readonly string configPath;

        private NotifyIcon? trayIcon;
        private System.Windows.Forms.ToolStripMenuItem? trayOpenItem;
        private System.Windows.Forms.ToolStripMenuItem? trayExitItem;
        private LocalBridgeServer? localBridge;
        /// <summary>
        /// Only ExitApp sets this, so the Closing handler lets a real shutdown through instead of
        /// hiding to the tray.
        /// </summary>
        private bool isReallyExiting = false;
        /// <summary>
        /// Code from the last successful pairing request. The copy button and the browser-connect
        /// button both use it.
        /// </summary>
        private string? currentPairCode = null;
        /// <summary>
        /// Bearer token for the paired account; null or empty means unpaired. The heartbeat, the
        /// bridge forward, GetClientState and ApplyLanguage all read it.
        /// </summary>
        private string? currentDeviceToken = null;
        private UserInfo? currentUser = null;
        /// <summary>
        /// Cancelling this stops the current pairing request and its poll loop. Each new pairing
        /// flow replaces it.
        /// </summary>
        private CancellationTokenSource? pollingCts;
        private CancellationTokenSource? heartbeatCts;
        private CancellationTokenSource? snifferCts;

        private AlbionPacketSniffer? packetSniffer;
        /// <summary>
        /// Mirrors of the sniffer's counters, refreshed from its events and by the heartbeat.
        /// GetClientState falls back to them only when there is no sniffer.
        /// </summary>
        private long capturedPackets = 0;
        private long sentPrices = 0;
        /// <summary>
        /// Per-user Run key. A value named RunAppName here makes Windows launch the app at sign-in.
        /// </summary>
        private const string RunRegistryKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string RunAppName = "SyvaVoCompanion";

        public MainWindow(string initialArg = "")
        {
            InitializeComponent();
            // Both config paths are set before anything below reads the config.
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            configDir = Path.Combine(appData, "SyvaVo");
            configPath = Path.Combine(configDir, "config.json");

            // The tray menu is built before ApplyLanguage runs, so its open and exit items already
            // exist to be relabelled.
            InitTrayIcon();
            // The link handler is re-registered on every launch, so the stored command always
            // points at the executable that is running now.
            RegisterCustomProtocol();

            CheckStartupStatus();

            // Language selector seed
            LangSelector.ItemsSource = AppLanguages.SupportedLanguages;
            // A saved language wins over the detected default, but only if the config parses and
            // names one. A missing or corrupt file silently keeps the default.
            string detectedLang = AppLanguages.DetectDefaultLanguage();
            if (File.Exists(configPath))
            {
                try
                {
                    var jsonStr = File.ReadAllText(configPath);
                    var conf = JsonSerializer.Deserialize<ConfigData>(jsonStr);
                    if (conf != null && !string.IsNullOrEmpty(conf.Language))
                    {
                        detectedLang = conf.Language;
                    }
                }
                catch { }
            }
            // Setting SelectedItem raises SelectionChanged, which applies and saves the language
            // during construction. If no item matches, nothing gets selected, and the explicit
            // ApplyLanguage call below still applies the code.
            foreach (var item in LangSelector.Items)
            {
                if (item is LanguageItem li && li.Code == detectedLang)
                {
                    LangSelector.SelectedItem = li;
                    break;
                }
            }
            ApplyLanguage(detectedLang);

            // Packet sniffer initialization
            packetSniffer = new AlbionPacketSniffer();
            // Sniffer callbacks write the shared counters and push UI changes through
            // Dispatcher.Invoke, so they work whichever thread raises them.
            packetSniffer.OnPacketCaptured += (count) =>
            {
                capturedPackets = count;
                Dispatcher.Invoke(() => PacketsCountText.Text = count.ToString("N0"));
            };
            packetSniffer.OnOrdersUploaded += (batchCount, city, sampleItem) =>
            {
                // The total is re-read from the sniffer's UploadedOrders rather than summed from
                // batchCount. Repeated events therefore never count a batch twice.
                sentPrices = packetSniffer?.UploadedOrders ?? 0;
                Dispatcher.Invoke(() =>
                {
                    PricesCountText.Text = sentPrices.ToString("N0");
                    FooterStatusText.Text = string.Format(AppLanguages.T("livePricesUploaded"), city, batchCount, sampleItem);
                    FooterStatusDot.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(16, 185, 129));
                    if (trayIcon != null)
                    {
                        // The tray tooltip shows the running total, for example 1,234 with N0
                        // formatting.
                        trayIcon.Text = $"SyvaVo: {sentPrices:N0}";
                    }
                });
            };
            packetSniffer.OnLog += (msg) =>
            {
            };

            // Start the local bridge that receives market data from external tools
            localBridge = new LocalBridgeServer(this);
            // The bridge is handed this window and started before any launch argument is handled.
            localBridge.Start();

            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;

            // This runs last, after the tray, sniffer and bridge exist, because the message may
            // restore the window or start a disconnect.
            if (!string.IsNullOrEmpty(initialArg))
            {
                HandleIpcMessage(initialArg);
            }
        }

        /// <summary>
        /// Accepts either the literal RESTORE or a custom link. Input is trimmed, and link prefixes
        /// compare case-insensitively. Messages matching none of the prefixes are ignored.
        /// </summary>
        public void HandleIpcMessage(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg)) return;
            string trimmed = msg.Trim();
            if (trimmed == "RESTORE" || trimmed.StartsWith("syvavo://open", StringComparison.OrdinalIgnoreCase))
            {
                RestoreWindow();
            }
            else if (trimmed.StartsWith("syvavo://pair", StringComparison.OrdinalIgnoreCase))
            {
                RestoreWindow();
                // A pair link whose query has code=ab12 displays AB12. Only the displayed text
                // changes; currentPairCode keeps the server's value. A link that fails to parse as
                // a Uri is dropped silently, and the window stays restored.
                try
                {
                    var uri = new Uri(trimmed);
                    var query = HttpUtility.ParseQueryString(uri.Query);
                    string? code = query["code"];
                    if (!string.IsNullOrEmpty(code))
                    {
                        PairCodeDisplay.Text = code.ToUpper();
                    }
                }
                catch { }
            }
            else if (trimmed.StartsWith("syvavo://disconnect", StringComparison.OrdinalIgnoreCase))
            {
                // Fire-and-forget: HandleIpcMessage returns before the server call and the
                // teardown finish.
                _ = DisconnectAsync();
            }
        }

        /// <summary>
        /// Reflects only whether the Run value exists, not whether its path matches this
        /// executable. Any registry error shows the box as unchecked.
        /// </summary>
        private void CheckStartupStatus()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RunRegistryKey, false))
                {
                    var val = key?.GetValue(RunAppName);
                    StartupCheckBox.IsChecked = (val != null);
                }
            }
            catch
            {
                StartupCheckBox.IsChecked = false;
            }
        }

        /// <summary>
        /// WPF toggles the box before Click fires, so IsChecked is already the state the user
        /// wants. If the Run key can't be opened, nothing is written and the box keeps its new
        /// state.
        /// </summary>
        private void StartupCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RunRegistryKey, true))
                {
                    if (key == null) return;
                    if (StartupCheckBox.IsChecked == true)
                    {
                        string appPath = Process.GetCurrentProcess().MainModule?.FileName ?? Environment.ProcessPath ?? "";
                        // The path is quoted so spaces survive. Autostart launches also receive
                        // the --background argument.
                        key.SetValue(RunAppName, $"\"{appPath}\" --background");
                    }
                    else
                    {
                        // Passing false suppresses the error when the value is already absent.
                        key.DeleteValue(RunAppName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Başlangıç ayarı güncellenemedi: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Registers the custom link scheme under the current user's classes, so no elevation is
        /// needed. The empty URL Protocol value marks the key as a link handler. The open command
        /// passes the whole clicked link to a new process as its quoted first argument. Any
        /// registry failure is ignored.
        /// </summary>
        private void RegisterCustomProtocol()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\syvavo"))
                {
                    if (key != null)
                    {
                        key.SetValue("", "URL:SyvaVo Protocol");
                        key.SetValue("URL Protocol", "");
                        using (var iconKey = key.CreateSubKey("DefaultIcon"))
                        {
                            string appPath = Process.GetCurrentProcess().MainModule?.FileName ?? Environment.ProcessPath ?? "";
                            iconKey.SetValue("", $"\"{appPath}\",0");
                            using (var shellKey = key.CreateSubKey(@"shell\open\command"))
                            {
                                shellKey.SetValue("", $"\"{appPath}\" \"%1\"");
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Snapshot of pairing state and counters. IsPaired needs both a token and a validated
        /// user, so while the saved token is still being checked at startup it reports false.
        /// Counters come live from the sniffer whenever one exists.
        /// </summary>
        public ClientPublicState GetClientState()
        {
            return new ClientPublicState
            {
                IsPaired = !string.IsNullOrEmpty(currentDeviceToken) && currentUser != null,
                PairCode = currentPairCode,
                UserName = currentUser?.Name,
                Tier = currentUser?.LicenseTier,
                PacketsCount = packetSniffer?.CapturedPackets ?? capturedPackets,
                PricesCount = packetSniffer?.UploadedOrders ?? sentPrices
            };
        }

        /// <summary>
        /// Called when an external bridge sends raw market order JSON to us.
        /// We forward it directly to the cloud ingest pipeline.
        /// </summary>
        public async Task<bool> ForwardExternalIngestAsync(string jsonPayload)
        {
            try
            {
                using var req = new HttpRequestMessage(HttpMethod.Post, $"{DefaultServer}/api/market/ingest");
                // With no token the payload is still posted, just without an Authorization header.
                if (!string.IsNullOrEmpty(currentDeviceToken))
                {
                    req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", currentDeviceToken);
                }
                req.Content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                var resp = await http.SendAsync(req);
                // Returns true only for a 2xx reply. A non-success status or any exception returns
                // false and leaves the footer unchanged.
                if (resp.IsSuccessStatusCode)
                {
                    // Marshalled to the UI thread, because the await above may resume elsewhere.
                    Dispatcher.Invoke(() =>
                    {
                        FooterStatusText.Text = "[BRIDGE] Harici pazar verisi aktarıldı.";
                        FooterStatusDot.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(16, 185, 129));
                    });
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        private void InitTrayIcon()
        {
            // The icon is visible immediately, before the window is shown, so the app stays
            // reachable even when started hidden.
            trayIcon = new NotifyIcon
            {
                Text = "SyvaVo Companion v1.2",
                Visible = true
            };

            try
            {
                // Uses icon.ico beside the executable when present. A missing or unreadable file
                // falls back to the stock shield icon.
                string customIconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icon.ico");
                if (File.Exists(customIconPath))
                {
                    trayIcon.Icon = new System.Drawing.Icon(customIconPath);
                }
                else
                {
                    trayIcon.Icon = System.Drawing.SystemIcons.Shield;
                }
            }
            catch
            {
                trayIcon.Icon = System.Drawing.SystemIcons.Shield;
            }

            var contextMenu = new System.Windows.Forms.ContextMenuStrip();
            var titleMenu = new System.Windows.Forms.ToolStripMenuItem("⚔️ SyvaVo Companion v1.2") { Enabled = false, Font = new Font(contextMenu.Font, System.Drawing.FontStyle.Bold) };
            contextMenu.Items.Add(titleMenu);
            contextMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());

            // Open and exit are kept in fields so ApplyLanguage can relabel them. The other items
            // keep fixed text.
            trayOpenItem = new System.Windows.Forms.ToolStripMenuItem(AppLanguages.T("trayOpen"), null, (s, e) => RestoreWindow()) { Font = new Font(contextMenu.Font, System.Drawing.FontStyle.Bold) };
            contextMenu.Items.Add(trayOpenItem);
            var trayDisconnect = new System.Windows.Forms.ToolStripMenuItem("Bağlantıyı Kes", null, async (s, e) => await DisconnectAsync());
            contextMenu.Items.Add(trayDisconnect);
            var trayOpenWeb = new System.Windows.Forms.ToolStripMenuItem("Web Sitesini Aç", null, (s, e) => OpenUrl(DefaultServer));
            contextMenu.Items.Add(trayOpenWeb);
            contextMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
            trayExitItem = new System.Windows.Forms.ToolStripMenuItem(AppLanguages.T("trayExit"), null, (s, e) => ExitApp());
            contextMenu.Items.Add(trayExitItem);

            trayIcon.ContextMenuStrip = contextMenu;

            trayIcon.DoubleClick += (s, e) => RestoreWindow();
        }

        /// <summary>
        /// The session check waits until the window has loaded, because it writes to status texts
        /// and panels.
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await CheckExistingSessionAsync();
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Minimize and close both hide to the tray; the process ends only through ExitApp.
        /// </summary>
        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            HideToTray();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            HideToTray();
        }

        private void MainWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close not started by ExitApp, including Alt+F4, is cancelled and turned into a
            // hide.
            if (!isReallyExiting)
            {
                e.Cancel = true;
                HideToTray();
            }
        }

        public void HideToTray()
        {
            Hide();
            // Balloon shown for 2000 ms; the window keeps running hidden.
            trayIcon?.ShowBalloonTip(2000, "SyvaVo Arka Planda", "Masaüstü istemcisi arka planda aktif senkronizasyona devam ediyor.", System.Windows.Forms.ToolTipIcon.Info);
        }

        public void RestoreWindow()
        {
            Show();
            WindowState = WindowState.Normal;
            Activate();
            // Turning Topmost on and then off pulls the window above other windows without leaving
            // it pinned.
            Topmost = true;
            Topmost = false;
            Focus();
        }

        public void ExitApp()
        {
            // The flag is set first so the Closing event raised by Shutdown is not cancelled. The
            // tray icon is hidden before disposal so it doesn't linger in the notification area.
            isReallyExiting = true;
            localBridge?.Stop();
            pollingCts?.Cancel();
            heartbeatCts?.Cancel();
            packetSniffer?.Dispose();
            if (trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
            }
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// At startup a revoked token clears the saved one and starts a fresh pairing. A network
        /// failure keeps the token and checks it again every 4 seconds, as the heartbeat does,
        /// until the server answers or a disconnect replaces the token.
        /// </summary>
        private async Task CheckExistingSessionAsync()
        {
            currentDeviceToken = LoadSavedToken();
            if (!string.IsNullOrEmpty(currentDeviceToken))
            {
                FooterStatusText.Text = "Token doğrulanıyor...";
                string token = currentDeviceToken;
                var outcome = await ValidateTokenWithStatusAsync(token);
                while (outcome.Status == ValidationStatus.TransientError && token == currentDeviceToken)
                {
                    await Task.Delay(4000);
                    outcome = await ValidateTokenWithStatusAsync(token);
                }
                if (token != currentDeviceToken) return;
                var user = outcome.User;
                if (user != null)
                {
                    currentUser = user;
                    ShowPairedState(user);
                    StartHeartbeatAndSniffer();
                    return;
                }
                else
                {
                    ClearSavedToken();
                    currentDeviceToken = null;
                    currentUser = null;
                }
            }
            await StartNewPairingFlowAsync();
        }

        private async Task StartNewPairingFlowAsync()
        {
            // Cancelling the previous source stops any older pairing request and poll loop, so
            // only the newest code is polled.
            pollingCts?.Cancel();
            pollingCts = new CancellationTokenSource();
            var ct = pollingCts.Token;
            ShowUnpairedState("Yeni kod alınıyor...");

            try
            {
                var reqObj = new { deviceName = Environment.MachineName + " (Windows)" };
                var content = new StringContent(JsonSerializer.Serialize(reqObj), Encoding.UTF8, "application/json");
                // The request uses the same token as the poll loop, so a newer pairing flow
                // cancels it too.
                var response = await http.PostAsync($"{DefaultServer}/api/app/device/code", content, pollingCts.Token);

                // A non-2xx reply or success:false falls through to the failure text below. Any
                // exception, including cancellation, shows its message in the status line. Both
                // end in the retry below.
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    using var doc = JsonDocument.Parse(json);
                    var root = doc.RootElement;
                    if (root.GetProperty("success").GetBoolean())
                    {
                        // If the server omits pairCode the display goes blank, and the empty check
                        // below starts no polling.
                        currentPairCode = root.GetProperty("pairCode").GetString()!;
                        PairCodeDisplay.Text = currentPairCode;
                        PairingStatusText.Text = "🟡 Web sitesinden onay bekleniyor...";
                        FooterStatusText.Text = "Eşleşme Kodu: " + currentPairCode + " | Süre: 15 Dk";

                        if (!string.IsNullOrEmpty(currentPairCode))
                        {
                            _ = PollPairingStatusAsync(currentPairCode, pollingCts.Token);
                        }
                        return;
                    }
                }
                PairingStatusText.Text = "❌ Sunucuya bağlanılamadı. Tekrar deneniyor...";
            }
            catch (Exception ex)
            {
                PairingStatusText.Text = "❌ Bağlantı hatası: " + ex.Message;
            }

            // A failed request is tried again after 5 seconds, unless a newer flow or ExitApp has
            // cancelled this one by then.
            try { await Task.Delay(5000, ct); } catch (TaskCanceledException) { return; }
            _ = StartNewPairingFlowAsync();
        }

        /// <summary>
        /// Loops until cancelled, waiting 2 seconds before each check, so the first check comes 2
        /// seconds after the code appears. A paired status stores the token and switches to paired
        /// mode, and an expired status requests a new code. Any other status, a non-2xx reply or any
        /// other exception, a request timeout included, just waits for the next round.
        /// </summary>
        private async Task PollPairingStatusAsync(string code, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    // Cancellation during the delay throws TaskCanceledException, which the catch
                    // below turns into leaving the loop.
                    await Task.Delay(2000, ct);
                    var response = await http.GetAsync($"{DefaultServer}/api/app/device/status?code={code}", ct);
                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync(ct);
                        using var doc = JsonDocument.Parse(json);
                        var root = doc.RootElement;
                        if (root.TryGetProperty("status", out var statusEl))
                        {
                            string status = statusEl.GetString() ?? "";
                            if (status == "paired")
                            {
                                // If deviceToken or user fields are missing, the lookup throws,
                                // the general catch swallows it and the next round tries again.
                                string token = root.GetProperty("deviceToken").GetString() ?? "";
                                var userEl = root.GetProperty("user");
                                // The token is saved before the fields are set, so a restart from
                                // here on finds it.
                                SaveToken(token);
                                currentDeviceToken = token;
                                currentUser = new UserInfo
                                {
                                    Name = userEl.GetProperty("name").GetString() ?? "Kullanıcı",
                                    LicenseTier = userEl.GetProperty("licenseTier").GetString() ?? "free",
                                    IsPremium = userEl.GetProperty("isPremium").GetBoolean()
                                };
                                Dispatcher.Invoke(() =>
                                {
                                    ShowPairedState(currentUser);
                                    trayIcon?.ShowBalloonTip(3000, "SyvaVo Bağlandı! ⚔️", "Masaüstü istemciniz başarıyla hesabınıza bağlandı.", System.Windows.Forms.ToolTipIcon.Info);
                                });
                                StartHeartbeatAndSniffer();
                                break;
                            }
                            else if (status == "expired")
                            {
                                // The new flow replaces pollingCts and cancels this loop's token;
                                // break also leaves at once.
                                Dispatcher.Invoke(async () => await StartNewPairingFlowAsync());
                                break;
                            }
                        }
                    }
                }
                catch (TaskCanceledException) when (ct.IsCancellationRequested) { break; }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Cancels any previous heartbeat so only one runs. The token is captured once, so a later
        /// re-pair must call this again to use the new one. With an empty token it returns after
        /// creating the new source, starting neither the sniffer nor the heartbeat.
        /// </summary>
        private void StartHeartbeatAndSniffer()
        {
            heartbeatCts?.Cancel();
            heartbeatCts = new CancellationTokenSource();
            string token = currentDeviceToken!;

            if (string.IsNullOrEmpty(token)) return;

            try
            {
                // A sniffer start failure is swallowed, and the heartbeat still runs.
                packetSniffer?.Start(DefaultServer, token);
            }
            catch (Exception) { }

            // Runs on the thread pool. currentUser and the counters written here are read on the
            // UI thread, and UI changes go through Dispatcher.Invoke.
            _ = Task.Run(async () =>
            {
                var ct = heartbeatCts.Token;
                int revokedStreak = 0;
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(4000, ct);

                        var outcome = await ValidateTokenWithStatusAsync(token);
                        if (outcome.Status == ValidationStatus.Success && outcome.User != null)
                        {
                            // A success resets the rejection count, so only unbroken runs of
                            // rejections can unpair.
                            revokedStreak = 0;
                            // Periodic refresh of identity (e.g. tier changes) without unpairing.
                            currentUser = outcome.User;
                            if (packetSniffer != null)
                            {
                                capturedPackets = packetSniffer.CapturedPackets;
                                sentPrices = packetSniffer.UploadedOrders;
                            }
                            Dispatcher.Invoke(() =>
                            {
                                PacketsCountText.Text = capturedPackets.ToString("N0");
                                PricesCountText.Text = sentPrices.ToString("N0");
                            });
                        }
                        else if (outcome.Status == ValidationStatus.Revoked)
                        {
                            // Only unpair after a strong, persistent revocation signal (401/403),
                            // e.g. user clicked Disconnect on the web. We tolerate a few cycles
                            // so a momentary server/auth hiccup never drops the session.
                            revokedStreak++;
                            // TransientError neither resets nor advances the count. At 4 seconds
                            // per round, four Revoked results mean about 16 seconds of rejection.
                            // For example, Revoked, TransientError, Revoked, Revoked, Revoked
                            // unpairs on the fifth round.
                            if (revokedStreak >= 4)
                            {
                                ClearSavedToken();
                                currentDeviceToken = null;
                                currentUser = null;
                                packetSniffer?.UpdateToken(null);
                                packetSniffer?.Stop();
                                // Invoke returns at the lambda's first await, so this loop breaks
                                // while the new pairing request continues on the UI thread.
                                Dispatcher.Invoke(async () =>
                                {
                                    trayIcon?.ShowBalloonTip(3000, "Bağlantı Kesildi", "Cihazınız web sitesinden ayrıldı.", System.Windows.Forms.ToolTipIcon.Warning);
                                    await StartNewPairingFlowAsync();
                                });
                                break;
                            }
                        }
                        // TransientError (network/offline): keep the paired session untouched.
                    }
                    catch (Exception) { }
                }
            }, heartbeatCts.Token);
        }

        /// <summary>
        /// Separates a rejected token from an unreachable or misbehaving server, so only rejection
        /// can drop the pairing.
        /// </summary>
        private enum ValidationStatus { Success, Revoked, TransientError }

        /// <summary>
        /// Result of one validation; User is set only when Status is Success.
        /// </summary>
        private sealed class ValidationOutcome
        {
            public ValidationStatus Status { get; set; }
            public UserInfo? User { get; set; }
        }

        /// <summary>
        /// Distinguishes a genuine server auth rejection (401/403, e.g. user disconnected
        /// from the web) from transient failures (offline, DNS, timeout, 5xx). Only the
        /// former should ever drop the paired session.
        /// </summary>
        private async Task<ValidationOutcome> ValidateTokenWithStatusAsync(string token)
        {
            try
            {
                using var req = new HttpRequestMessage(HttpMethod.Get, $"{DefaultServer}/api/app/user/me");
                req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                var response = await http.SendAsync(req);
                // Success needs a 2xx reply and success:true. A 2xx with success false, unparsable
                // JSON or missing user fields all end as TransientError.
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    using var doc = JsonDocument.Parse(json);
                    var root = doc.RootElement;
                    if (root.GetProperty("success").GetBoolean())
                    {
                        var userEl = root.GetProperty("user");
                        return new ValidationOutcome
                        {
                            Status = ValidationStatus.Success,
                            User = new UserInfo
                            {
                                Name = userEl.GetProperty("name").GetString() ?? "Kullanıcı",
                                LicenseTier = userEl.GetProperty("licenseTier").GetString() ?? "free",
                                IsPremium = userEl.GetProperty("isPremium").GetBoolean()
                            }
                        };
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized
                      || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    // Only 401 and 403 count as revoked. Other statuses, such as 404 or 500, fall
                    // through to TransientError.
                    return new ValidationOutcome { Status = ValidationStatus.Revoked };
                }
            }
            catch { /* fall through to TransientError */ }

            // Offline / DNS / timeout / 5xx — never evict the session over this.
            return new ValidationOutcome { Status = ValidationStatus.TransientError };
        }

        /// <summary>
        /// Collapses the outcome to a user or null, so callers can't tell a revoked token from a
        /// network failure.
        /// </summary>
        private async Task<UserInfo?> ValidateTokenAsync(string token)
        {
            var outcome = await ValidateTokenWithStatusAsync(token);
            return outcome.Status == ValidationStatus.Success ? outcome.User : null;
        }

        /// <summary>
        /// Tells the server if a token exists, but a failed call never blocks the local teardown.
        /// It then deletes the config, clears the fields, cancels the heartbeat, stops the sniffer
        /// and requests a new pairing code. The tray menu, links and the disconnect button all
        /// reach it.
        /// </summary>
        public async Task DisconnectAsync()
        {
            try
            {
                if (!string.IsNullOrEmpty(currentDeviceToken))
                {
                    using var req = new HttpRequestMessage(HttpMethod.Post, $"{DefaultServer}/api/app/device/disconnect");
                    req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", currentDeviceToken);
                    await http.SendAsync(req);
                }
            }
            catch { }

            ClearSavedToken();
            currentDeviceToken = null;
            currentUser = null;
            heartbeatCts?.Cancel();
            packetSniffer?.UpdateToken(null);
            packetSniffer?.Stop();

            // Marshalled because the tray menu and the link handler can call this method. Invoke
            // returns at the first await inside.
            Dispatcher.Invoke(async () =>
            {
                trayIcon?.ShowBalloonTip(3000, AppLanguages.T("balloonDisconnectedTitle"), AppLanguages.T("balloonDisconnectedMsg"), System.Windows.Forms.ToolTipIcon.Info);
                await StartNewPairingFlowAsync();
            });
        }

        /// <summary>
        /// The given message goes to the status line, while the footer gets the generic waiting
        /// text.
        /// </summary>
        private void ShowUnpairedState(string message)
        {
            UnpairedPanel.Visibility = Visibility.Visible;
            PairedPanel.Visibility = Visibility.Collapsed;
            PairingStatusText.Text = message;
            FooterStatusDot.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 158, 11));
            FooterStatusText.Text = AppLanguages.T("footerWaiting");
        }

        private void ShowPairedState(UserInfo user)
        {
            UnpairedPanel.Visibility = Visibility.Collapsed;
            PairedPanel.Visibility = Visibility.Visible;
            // An empty name gets a placeholder in the panel, but the footer below uses the raw
            // name. The badge follows IsPremium, not LicenseTier.
            PairedUserName.Text = string.IsNullOrEmpty(user.Name) ? "Albion Player" : user.Name;
            PairedTierBadge.Text = user.IsPremium ? "PRO" : "FREE";
            FooterStatusDot.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(16, 185, 129));
            FooterStatusText.Text = $"{user.Name} ({user.LicenseTier.ToUpper()}) | {AppLanguages.T("footerPaired")}";
        }

        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(currentPairCode))
            {
                System.Windows.Clipboard.SetText(currentPairCode);
                CopyBtnText.Text = AppLanguages.T("codeCopied");
                // Restores the button label after 2 seconds. The continuation runs on the thread
                // pool, so it goes through Dispatcher.Invoke.
                Task.Delay(2000).ContinueWith(_ => Dispatcher.Invoke(() => CopyBtnText.Text = AppLanguages.T("copyCodeBtn")));
            }
        }

        private void OpenConnectWeb_Click(object sender, RoutedEventArgs e)
        {
            // The current code, if any, is passed as a query value so the web page can prefill it.
            string url = string.IsNullOrEmpty(currentPairCode)
                ? $"{DefaultServer}/connect"
                : $"{DefaultServer}/connect?code={currentPairCode}";
            OpenUrl(url);
        }

        private async void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            // Disconnects only after the user confirms with Yes.
            if (System.Windows.MessageBox.Show("Masaüstü istemcinizin hesabınızla olan bağlantısını kesmek istediğinize emin misiniz?", "Bağlantıyı Kes", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                await DisconnectAsync();
            }
        }

        private void OpenUrl(string url)
        {
            try
            {
                // Shell execution opens the URL with the default handler; failures are ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch { }
        }

        /// <summary>
        /// A missing file, bad JSON or absent token all return null.
        /// </summary>
        private string? LoadSavedToken()
        {
            try
            {
                if (File.Exists(configPath))
                {
                    var json = File.ReadAllText(configPath);
                    var conf = System.Text.Json.JsonSerializer.Deserialize<ConfigData>(json);
                    return conf?.DeviceToken;
                }
            }
            catch { }
            return null;
        }

        private void ApplyLanguage(string langCode)
        {
            // The code is set first so every T lookup below uses the new language. The null checks
            // let this run even when a named element or tray item isn't there yet.
            AppLanguages.CurrentCode = langCode;
            if (StartupCheckBox != null) StartupCheckBox.Content = AppLanguages.T("startupCheckbox");
            if (UnpairedSubtitleText != null) UnpairedSubtitleText.Text = AppLanguages.T("unpairedSubtitle");
            if (UnpairedHintText != null) UnpairedHintText.Text = AppLanguages.T("unpairedHint");
            if (PairingCodeHeader != null) PairingCodeHeader.Text = AppLanguages.T("pairingCodeLabel");
            if (CopyBtnText != null) CopyBtnText.Text = AppLanguages.T("copyCodeBtn");
            if (PairInBrowserBtnText != null) PairInBrowserBtnText.Text = AppLanguages.T("pairInBrowserBtn");
            // The status line is overwritten only while unpaired, because in paired mode that
            // panel is hidden.
            if (PairingStatusText != null && string.IsNullOrEmpty(currentDeviceToken)) PairingStatusText.Text = AppLanguages.T("waitingApproval");
            if (StreamProtectedText != null) StreamProtectedText.Text = AppLanguages.T("streamProtected");
            if (PairedStatusTag != null) PairedStatusTag.Text = AppLanguages.T("pairedStatusTag");
            if (StatCapturedLabel != null) StatCapturedLabel.Text = AppLanguages.T("capturedStat");
            if (StatPricesLabel != null) StatPricesLabel.Text = AppLanguages.T("pricesStat");
            if (StatLatencyLabel != null) StatLatencyLabel.Text = AppLanguages.T("latencyStat");
            if (SyncNoticeText != null) SyncNoticeText.Text = AppLanguages.T("syncNotice");
            if (MinimizeBtnText != null) MinimizeBtnText.Text = AppLanguages.T("minimizeToTrayBtn");
            if (DisconnectBtnText != null) DisconnectBtnText.Text = AppLanguages.T("disconnectBtn");
            if (FooterCloseHintText != null) FooterCloseHintText.Text = AppLanguages.T("footerCloseHint");
            if (trayOpenItem != null) trayOpenItem.Text = AppLanguages.T("trayOpen");
            if (trayExitItem != null) trayExitItem.Text = AppLanguages.T("trayExit");
        }

        private void LangSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Items that aren't LanguageItem are ignored.
            if (LangSelector.SelectedItem is LanguageItem item)
            {
                ApplyLanguage(item.Code);
                SaveLanguage(item.Code);
            }
        }

        /// <summary>
        /// Merges into the existing config so the saved token survives a language change. If the
        /// file is unreadable, it writes a new one holding the in-memory token. A failed write
        /// still leaves the language applied for this run.
        /// </summary>
        private void SaveLanguage(string langCode)
        {
            try
            {
                Directory.CreateDirectory(configDir);
                ConfigData conf = new ConfigData { DeviceToken = currentDeviceToken, ServerUrl = DefaultServer, Language = langCode };
                if (File.Exists(configPath))
                {
                    try
                    {
                        var json = File.ReadAllText(configPath);
                        var existing = System.Text.Json.JsonSerializer.Deserialize<ConfigData>(json);
                        if (existing != null)
                        {
                            existing.Language = langCode;
                            conf = existing;
                        }
                    }
                    catch { }
                }
                string newJson = JsonSerializer.Serialize(conf, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(configPath, newJson);
            }
            catch { }
        }

        /// <summary>
        /// Replaces the whole config with a new one holding the token and the server.
        /// </summary>
        private void SaveToken(string token)
        {
            try
            {
                Directory.CreateDirectory(configDir);
                ConfigData conf = new ConfigData { DeviceToken = token, ServerUrl = DefaultServer };
                string newJson = JsonSerializer.Serialize(conf, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(configPath, newJson);
            }
            catch { }
        }

        /// <summary>
        /// Deletes the entire config file, so the saved language goes along with the token.
        /// </summary>
        private void ClearSavedToken()
        {
            try
            {
                if (File.Exists(configPath))
                {
                    File.Delete(configPath);
                }
            }
            catch { }
        }
    }
}
