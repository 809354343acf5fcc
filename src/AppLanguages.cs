/*
 * Holds fifteen tables of interface strings, keyed first by an upper-case language code and then
 * by a text key, and returns the text for the active language through T. A caller takes a code
 * from DetectDefaultLanguage or from an entry of SupportedLanguages and assigns it to CurrentCode,
 * and every later T call reads that one shared static code. The setter accepts only codes that
 * have a table, so the active code always names an existing table. T falls back to the English
 * table and then to the key itself, so a key missing from the tables never makes a lookup throw.
 * Nothing here formats, caches or pushes text anywhere; each call is a few dictionary lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Web;
using System.Net.WebSockets;
using System.Linq;
using System.Windows.Documents;
using WinForms = System.Windows.Forms;

namespace DravoMex {
    /// <summary>
    /// Being static, the selected language is process-wide: assigning CurrentCode anywhere changes
    /// what every later T call returns, in every window. The class raises no event when the code
    /// changes, so text already placed in controls stays as it was until the code that owns those
    /// controls calls T again for each of them.
    /// </summary>
    public static class AppLanguages {
        /// <summary>
        /// Starts at "EN", so T returns English before anything assigns CurrentCode. T reads this
        /// field directly instead of going through the property. Static field initializers run in
        /// textual order, so this one is set before Translations is built, but neither reads the
        /// other while initializing, so that order has no effect here.
        /// </summary>
        private static string currentCode = "EN";
        /// <summary>
        /// Invariant kept by the setter: the stored code is always a key of Translations. Matching
        /// uses the dictionary's default comparer, which is ordinal and case-sensitive. Assigning
        /// "TR" selects Turkish, while assigning "tr" stores "EN". "TW" is accepted here because it
        /// has its own table, even though DetectDefaultLanguage never returns it.
        /// </summary>
        public static string CurrentCode {
            // Returns the stored code with no further check, relying on the setter and the "EN"
            // start value to keep it valid.
            get => currentCode;
            // An unknown code falls back quietly instead of throwing, so any code without a table,
            // such as "XX" or "", ends up as "EN". A null value is not accepted:
            // Dictionary.ContainsKey throws ArgumentNullException for a null key, and that
            // exception reaches the caller.
            set {
                // Checks only the outer dictionary. A code is accepted even if its table lacks
                // some text keys, because T fills those one key at a time from the English table.
                if (Translations.ContainsKey(value)) {
                    // Because the match is exact, the stored value always has the same casing as
                    // the table key, and T can use it directly as a dictionary key.
                    currentCode = value;
                } else {
                    // Switches to English rather than keeping the previous code. With "DE" active,
                    // assigning "XX" leaves "EN", not "DE", so a bad assignment always shows
                    // English instead of the last valid choice.
                    currentCode = "EN";
                }
            }
        }

        /// <summary>
        /// Returns a code without assigning CurrentCode, so the caller must do that assignment
        /// itself. It reads CurrentUICulture, the display language, not CurrentCulture, the number
        /// and date format. Regional variants collapse to their language: pt-BR gives "PT", and
        /// zh-TW gives "ZH", because its two-letter name is "zh". So "TW" is never returned here
        /// and can only be reached by assigning CurrentCode directly.
        /// </summary>
        public static string DetectDefaultLanguage() {
            // Any exception while reading the culture is turned into English, so this method never
            // throws to its caller.
            try {
                // ToUpperInvariant matters when the current culture is Turkish. There, a
                // culture-sensitive upper-casing of "id" gives a dotted capital I, which would not
                // match "ID", and Indonesian users would drop to English. The invariant form
                // always gives "ID". The invariant culture's own two-letter name, "iv", becomes
                // "IV" and falls to the default arm.
                string sysLang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant();
                // Each arm returns the same string it matches, so the switch works as a whitelist
                // of detectable languages, and anything else, for example "NL", becomes "EN". It
                // covers every code that has a table except EN, which is the default, and TW. A
                // new language is detected automatically only if it has an arm here as well as a
                // table in Translations and an entry in SupportedLanguages.
                return sysLang switch {
                    "TR" => "TR",
                    "DE" => "DE",
                    "FR" => "FR",
                    "RU" => "RU",
                    "PL" => "PL",
                    "ES" => "ES",
                    "PT" => "PT",
                    "IT" => "IT",
                    "ZH" => "ZH",
                    "KO" => "KO",
                    "JA" => "JA",
                    "ID" => "ID",
                    "AR" => "AR",
                    _ => "EN"
                };
            } catch {
                // The catch has no filter, so every exception type ends here. Returning "EN"
                // matches the start value of currentCode, so a failed detection leaves the same
                // language that was there before any assignment.
                return "EN";
            }
        }

        /// <summary>
        /// Lookup runs in three steps: the active table, then the English table, then the key
        /// itself. With CurrentCode set to "DE", T("trayExit") returns "Beenden". If the German
        /// table lacked that key, the English "Exit" would be returned, and T("noSuchKey") returns
        /// "noSuchKey". Text comes back as stored, with placeholders such as {0} left unfilled. A
        /// null key throws ArgumentNullException from TryGetValue.
        /// </summary>
        public static string T(string key) {
            // Both conditions short-circuit, so the inner lookup runs only after the table is
            // found. The outer TryGetValue cannot miss in practice, because currentCode is private
            // and is only ever "EN" or a value the setter has checked, but it keeps the method
            // from throwing if that invariant is ever broken.
            if (Translations.TryGetValue(currentCode, out var langDict) && langDict.TryGetValue(key, out string? value)) {
                // Returns the translated string exactly as stored, including any leading emoji,
                // trailing space or format placeholders.
                return value;
            }
            // Fallback to English
            if (Translations["EN"].TryGetValue(key, out string? fallback)) {
                // The English text stands in for a key that exists in the English table but not in
                // the active one.
                return fallback;
            }
            // Returns the key itself, never null or empty for a non-empty key, so a misspelled key
            // such as "trayExitt" shows up on screen as that word rather than as blank text.
            return key;
        }

        /// <summary>
        /// Lists fifteen languages in display order, English first. Each Code is exactly a key of
        /// Translations, so any entry picked from this list passes the CurrentCode setter
        /// unchanged. Name is written in the language itself and is not passed through T, so a user
        /// can find their own language whatever the current interface language is. This list is
        /// separate from DetectDefaultLanguage, which lists its codes on its own.
        /// </summary>
        public static readonly List<LanguageItem> SupportedLanguages = new() {
            new LanguageItem { Code = "EN", Name = "English", Flag = "🇬🇧" },
            new LanguageItem { Code = "TR", Name = "Türkçe", Flag = "🇹🇷" },
            new LanguageItem { Code = "DE", Name = "Deutsch", Flag = "🇩🇪" },
            new LanguageItem { Code = "FR", Name = "Français", Flag = "🇫🇷" },
            new LanguageItem { Code = "RU", Name = "Русский", Flag = "🇷🇺" },
            new LanguageItem { Code = "PL", Name = "Polski", Flag = "🇵🇱" },
            new LanguageItem { Code = "ES", Name = "Español", Flag = "🇪🇸" },
            new LanguageItem { Code = "PT", Name = "Português", Flag = "🇧🇷" },
            new LanguageItem { Code = "IT", Name = "Italiano", Flag = "🇮🇹" },
            new LanguageItem { Code = "ZH", Name = "简体中文", Flag = "🇨🇳" },
            new LanguageItem { Code = "TW", Name = "繁體中文", Flag = "🇹🇼" },
            new LanguageItem { Code = "KO", Name = "한국어", Flag = "🇰🇷" },
            new LanguageItem { Code = "JA", Name = "日本語", Flag = "🇯🇵" },
            new LanguageItem { Code = "ID", Name = "Bahasa Indonesia", Flag = "🇮🇩" },
            new LanguageItem { Code = "AR", Name = "العربية", Flag = "🇸🇦" }
        };

        /// <summary>
        /// Maps a language code to a table of text key to interface string. It is private, so only
        /// T and the CurrentCode setter read it. Both levels use the default ordinal,
        /// case-sensitive comparer, so "TrayExit" would not find "trayExit". The entries use index
        /// initializers, so writing the same key twice keeps the last value without any error,
        /// unlike Add-style braces, which throw on a duplicate. Every table carries the same text
        /// keys. In each language livePricesUploaded keeps the placeholders {0}, {1} and {2},
        /// though their places in the sentence differ between languages, and connectionError ends
        /// with a colon and a trailing space.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Translations = new() {
            ["EN"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Start on Boot",
                ["unpairedSubtitle"] = "DESKTOP TELEMETRY & IN-GAME CLIENT",
                ["unpairedHint"] = "Enter the pairing code below on the website to link your account.",
                ["pairingCodeLabel"] = "PAIRING CODE",
                ["copyCodeBtn"] = "Copy Code",
                ["codeCopied"] = "Copied! ✓",
                ["pairInBrowserBtn"] = "Pair in Browser",
                ["waitingApproval"] = "🟡 Waiting for website approval...",
                ["serverError"] = "❌ Could not reach server. Retrying...",
                ["connectionError"] = "❌ Connection error: ",
                ["pairedStatusTag"] = "PAIRED",
                ["streamProtected"] = "🔒 Live Stream & Sniffer Guard Active",
                ["capturedStat"] = "CAPTURED",
                ["pricesStat"] = "PRICES SENT",
                ["latencyStat"] = "LATENCY",
                ["syncNotice"] = "In-game telemetry (Market prices, Orders, Combat & Builds) syncs silently in background.",
                ["minimizeToTrayBtn"] = "Minimize to Tray",
                ["disconnectBtn"] = "✕ Disconnect",
                ["disconnectConfirm"] = "Are you sure you want to unlink this desktop client from your account?",
                ["disconnectTitle"] = "Disconnect Account",
                ["footerWaiting"] = "Connection: Standby | Client: Online",
                ["footerPaired"] = "Live Stream: Active",
                ["footerCloseHint"] = "Click [✕] to minimize to tray",
                ["balloonConnectedTitle"] = "SyvaVo Connected! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Desktop client successfully linked to your account.",
                ["balloonDisconnectedTitle"] = "Disconnected",
                ["balloonDisconnectedMsg"] = "Device unlinked from web account.",
                ["balloonMinimizedTitle"] = "SyvaVo Running in Background",
                ["balloonMinimizedMsg"] = "Desktop companion continues capturing live data in tray.",
                ["trayOpen"] = "Open Companion",
                ["trayExit"] = "Exit",
                ["livePricesUploaded"] = "[LIVE] {0}: +{1} prices sent ({2})"
            },
            ["TR"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Başlangıçta Aç",
                ["unpairedSubtitle"] = "MASAÜSTÜ VERİ & OYUN İÇİ İSTEMCİ",
                ["unpairedHint"] = "Hesabınızla eşleştirmek için aşağıdaki kodu web sitesine girin.",
                ["pairingCodeLabel"] = "EŞLEŞME KODU (PAIRING CODE)",
                ["copyCodeBtn"] = "Kodu Kopyala",
                ["codeCopied"] = "Kopyalandı! ✓",
                ["pairInBrowserBtn"] = "Tarayıcıda Eşleştir",
                ["waitingApproval"] = "🟡 Web sitesinden onay bekleniyor...",
                ["serverError"] = "❌ Sunucuya bağlanılamadı. Tekrar deneniyor...",
                ["connectionError"] = "❌ Bağlantı hatası: ",
                ["pairedStatusTag"] = "BAĞLI",
                ["streamProtected"] = "🔒 Canlı Akış & Sniffer Koruması Aktif",
                ["capturedStat"] = "YAKALANAN",
                ["pricesStat"] = "PAZAR FİYATI",
                ["latencyStat"] = "GECİKME",
                ["syncNotice"] = "Oyun içi verileriniz (Pazar, Eşyalar, Savaş ve Build Analitiği) arka planda senkronize edilir.",
                ["minimizeToTrayBtn"] = "Arka Plana Al (Tepsi)",
                ["disconnectBtn"] = "✕ Bağlantıyı Kes",
                ["disconnectConfirm"] = "Masaüstü istemcinizin hesabınızla olan bağlantısını kesmek istediğinize emin misiniz?",
                ["disconnectTitle"] = "Bağlantıyı Kes",
                ["footerWaiting"] = "Bağlantı: Bekleniyor | İstemci: Çevrimiçi",
                ["footerPaired"] = "Canlı Akış: Aktif",
                ["footerCloseHint"] = "Tepsiye küçültmek için [✕] tıklayın",
                ["balloonConnectedTitle"] = "SyvaVo Bağlandı! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Masaüstü istemciniz başarıyla hesabınıza bağlandı.",
                ["balloonDisconnectedTitle"] = "Bağlantı Kesildi",
                ["balloonDisconnectedMsg"] = "Cihazınız web sitesinden ayrıldı.",
                ["balloonMinimizedTitle"] = "SyvaVo Arka Planda",
                ["balloonMinimizedMsg"] = "Masaüstü istemcisi arka planda aktif senkronizasyona devam ediyor.",
                ["trayOpen"] = "Uygulamayı Aç",
                ["trayExit"] = "Çıkış",
                ["livePricesUploaded"] = "[CANLI] {0}: +{1} fiyat aktarıldı ({2})"
            },
            ["DE"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Autostart mit Windows",
                ["unpairedSubtitle"] = "DESKTOP-TELEMETRIE & SPIEL-CLIENT",
                ["unpairedHint"] = "Geben Sie den untenstehenden Kopplungscode auf der Website ein.",
                ["pairingCodeLabel"] = "KOPPLUNGSCODE",
                ["copyCodeBtn"] = "Code kopieren",
                ["codeCopied"] = "Kopiert! ✓",
                ["pairInBrowserBtn"] = "Im Browser koppeln",
                ["waitingApproval"] = "🟡 Warte auf Bestätigung der Website...",
                ["serverError"] = "❌ Server nicht erreichbar. Neuer Versuch...",
                ["connectionError"] = "❌ Verbindungsfehler: ",
                ["pairedStatusTag"] = "VERBUNDEN",
                ["streamProtected"] = "🔒 Live-Stream & Sniffer-Schutz aktiv",
                ["capturedStat"] = "ERFASST",
                ["pricesStat"] = "PREISE GESENDET",
                ["latencyStat"] = "LATENZ",
                ["syncNotice"] = "Spieldaten (Marktpreise, Aufträge, Kampftelemetrie) werden im Hintergrund synchronisiert.",
                ["minimizeToTrayBtn"] = "In den Infobereich minimieren",
                ["disconnectBtn"] = "✕ Trennen",
                ["disconnectConfirm"] = "Möchten Sie diesen Desktop-Client wirklich trennen?",
                ["disconnectTitle"] = "Verbindung trennen",
                ["footerWaiting"] = "Verbindung: Bereit | Client: Online",
                ["footerPaired"] = "Live-Stream: Aktiv",
                ["footerCloseHint"] = "[✕] minimiert in den Infobereich",
                ["balloonConnectedTitle"] = "SyvaVo Verbunden! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Ihr Desktop-Client wurde erfolgreich verknüpft.",
                ["balloonDisconnectedTitle"] = "Verbindung getrennt",
                ["balloonDisconnectedMsg"] = "Gerät wurde vom Konto getrennt.",
                ["balloonMinimizedTitle"] = "SyvaVo im Hintergrund",
                ["balloonMinimizedMsg"] = "Der Companion erfasst Daten weiterhin im Hintergrund.",
                ["trayOpen"] = "Companion öffnen",
                ["trayExit"] = "Beenden",
                ["livePricesUploaded"] = "[LIVE] {0}: +{1} Preise übertragen ({2})"
            },
            ["FR"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Lancer au démarrage",
                ["unpairedSubtitle"] = "TÉLÉMÉTRIE DE BUREAU & CLIENT EN JEU",
                ["unpairedHint"] = "Saisissez le code d'association ci-dessous sur le site pour lier votre compte.",
                ["pairingCodeLabel"] = "CODE D'ASSOCIATION",
                ["copyCodeBtn"] = "Copier le code",
                ["codeCopied"] = "Copié ! ✓",
                ["pairInBrowserBtn"] = "Associer sur le web",
                ["waitingApproval"] = "🟡 En attente de validation sur le site...",
                ["serverError"] = "❌ Impossible de contacter le serveur...",
                ["connectionError"] = "❌ Erreur de connexion : ",
                ["pairedStatusTag"] = "CONNECTÉ",
                ["streamProtected"] = "🔒 Flux en direct & Protection Sniffer active",
                ["capturedStat"] = "CAPTIONS" ,
                ["pricesStat"] = "PRIX ENVOYÉS",
                ["latencyStat"] = "LATENCE",
                ["syncNotice"] = "Vos données en jeu (Prix du marché, Ordres, Télémetrie de combat) se synchronisent en arrière-plan.",
                ["minimizeToTrayBtn"] = "Minimiser dans la barre",
                ["disconnectBtn"] = "✕ Déconnecter",
                ["disconnectConfirm"] = "Voulez-vous vraiment dissocier ce client de bureau ?",
                ["disconnectTitle"] = "Déconnexion",
                ["footerWaiting"] = "Connexion : En attente | Client : En ligne",
                ["footerPaired"] = "Flux en direct : Actif",
                ["footerCloseHint"] = "Cliquez sur [✕] pour minimiser",
                ["balloonConnectedTitle"] = "SyvaVo Connecté ! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Votre client de bureau a été associé avec succès.",
                ["balloonDisconnectedTitle"] = "Déconnecté",
                ["balloonDisconnectedMsg"] = "L'appareil a été dissocié de votre compte web.",
                ["balloonMinimizedTitle"] = "SyvaVo en arrière-plan",
                ["balloonMinimizedMsg"] = "Le compagnon continue de capturer les paquets en arrière-plan.",
                ["trayOpen"] = "Ouvrir l'application",
                ["trayExit"] = "Quitter",
                ["livePricesUploaded"] = "[DIRECT] {0} : +{1} prix envoyés ({2})"
            },
            ["RU"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Автозапуск с Windows",
                ["unpairedSubtitle"] = "ТЕЛЕМЕТРИЯ И ИГРОВОЙ КЛИЕНТ",
                ["unpairedHint"] = "Введите код привязки ниже на веб-сайте для синхронизации аккаунта.",
                ["pairingCodeLabel"] = "КОД ПРИВЯЗКИ",
                ["copyCodeBtn"] = "Скопировать код",
                ["codeCopied"] = "Скопировано! ✓",
                ["pairInBrowserBtn"] = "Привязать в браузере",
                ["waitingApproval"] = "🟡 Ожидание подтверждения на сайте...",
                ["serverError"] = "❌ Сервер недоступен. Повтор...",
                ["connectionError"] = "❌ Ошибка подключения: ",
                ["pairedStatusTag"] = "ПОДКЛЮЧЕНО",
                ["streamProtected"] = "🔒 Прямой поток и защита сниффера активны",
                ["capturedStat"] = "ПАКЕТЫ",
                ["pricesStat"] = "ЦЕНЫ ОТПРАВЛЕНЫ",
                ["latencyStat"] = "ПИНГ",
                ["syncNotice"] = "Игровые данные (рыночные ордера, цены, бои) синхронизируются в фоне.",
                ["minimizeToTrayBtn"] = "Свернуть в трей",
                ["disconnectBtn"] = "✕ Отключить",
                ["disconnectConfirm"] = "Вы уверены, что хотите отключить этот клиент от аккаунта?",
                ["disconnectTitle"] = "Отключение",
                ["footerWaiting"] = "Связь: Ожидание | Клиент: Онлайн",
                ["footerPaired"] = "Прямой эфир: Активен",
                ["footerCloseHint"] = "Нажмите [✕] чтобы свернуть в трей",
                ["balloonConnectedTitle"] = "SyvaVo Подключен! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Клиент успешно привязан к вашему аккаунту.",
                ["balloonDisconnectedTitle"] = "Отключено",
                ["balloonDisconnectedMsg"] = "Устройство отвязано от аккаунта.",
                ["balloonMinimizedTitle"] = "SyvaVo в трее",
                ["balloonMinimizedMsg"] = "Клиент продолжает собирать данные в фоновом режиме.",
                ["trayOpen"] = "Открыть окно",
                ["trayExit"] = "Выход",
                ["livePricesUploaded"] = "[ОНЛАЙН] {0}: +{1} цен передано ({2})"
            },
            ["PL"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Uruchom przy starcie",
                ["unpairedSubtitle"] = "TELEMETRIA PULPITU I KLIENT GRY",
                ["unpairedHint"] = "Wpisz poniższy kod powiązania na stronie internetowej.",
                ["pairingCodeLabel"] = "KOD POWIĄZANIA",
                ["copyCodeBtn"] = "Kopiuj kod",
                ["codeCopied"] = "Skopiowano! ✓",
                ["pairInBrowserBtn"] = "Połącz w przeglądarce",
                ["waitingApproval"] = "🟡 Oczekiwanie na potwierdzenie...",
                ["serverError"] = "❌ Brak połączenia z serwerem...",
                ["connectionError"] = "❌ Błąd połączenia: ",
                ["pairedStatusTag"] = "POŁĄCZONO",
                ["streamProtected"] = "🔒 Transmisja na żywo i ochrona aktywne",
                ["capturedStat"] = "PRZECHWYCONE",
                ["pricesStat"] = "WYSLANE CENY" ,
                ["latencyStat"] = "OPÓŹNIENIE",
                ["syncNotice"] = "Dane z gry (ceny rynkowe, zlecenia, walka) są synchronizowane w tle.",
                ["minimizeToTrayBtn"] = "Zminimalizuj do zasobnika",
                ["disconnectBtn"] = "✕ Rozłącz",
                ["disconnectConfirm"] = "Czy na pewno chcesz odłączyć ten program?",
                ["disconnectTitle"] = "Rozłączanie",
                ["footerWaiting"] = "Stan: Oczekiwanie | Klient: Online",
                ["footerPaired"] = "Transmisja: Aktywna",
                ["footerCloseHint"] = "Kliknij [✕], aby zminimalizować",
                ["balloonConnectedTitle"] = "SyvaVo Połączony! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Klient pomyślnie powiązany z kontem.",
                ["balloonDisconnectedTitle"] = "Rozłączono",
                ["balloonDisconnectedMsg"] = "Urządzenie zostało odłączone.",
                ["balloonMinimizedTitle"] = "SyvaVo w tle",
                ["balloonMinimizedMsg"] = "Aplikacja nadal przechwytuje pakiety w tle.",
                ["trayOpen"] = "Otwórz aplikację",
                ["trayExit"] = "Zakończ",
                ["livePricesUploaded"] = "[NA ŻYWO] {0}: +{1} cen wysłano ({2})"
            },
            ["ES"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Iniciar con Windows",
                ["unpairedSubtitle"] = "TELEMETRÍA DE ESCRITORIO Y CLIENTE DEL JUEGO",
                ["unpairedHint"] = "Introduce el código de vinculación en el sitio web para conectar tu cuenta.",
                ["pairingCodeLabel"] = "CÓDIGO DE VINCULACIÓN",
                ["copyCodeBtn"] = "Copiar código",
                ["codeCopied"] = "¡Copiado! ✓",
                ["pairInBrowserBtn"] = "Vincular en navegador",
                ["waitingApproval"] = "🟡 Esperando aprobación del sitio web...",
                ["serverError"] = "❌ No se puede conectar con el servidor...",
                ["connectionError"] = "❌ Error de conexión: ",
                ["pairedStatusTag"] = "CONECTADO",
                ["streamProtected"] = "🔒 Transmisión en vivo y sniffer activos",
                ["capturedStat"] = "CAPTURADOS",
                ["pricesStat"] = "PRECIOS ENVIADOS",
                ["latencyStat"] = "LATENCIA",
                ["syncNotice"] = "Tus datos del juego (precios del mercado, órdenes, combates) se sincronizan en segundo plano.",
                ["minimizeToTrayBtn"] = "Minimizar a la bandeja",
                ["disconnectBtn"] = "✕ Desconectar",
                ["disconnectConfirm"] = "¿Seguro que deseas desvincular este cliente?",
                ["disconnectTitle"] = "Desconectar cuenta",
                ["footerWaiting"] = "Conexión: En espera | Cliente: En línea",
                ["footerPaired"] = "Flujo en vivo: Activo",
                ["footerCloseHint"] = "Haz clic en [✕] para minimizar",
                ["balloonConnectedTitle"] = "¡SyvaVo Conectado! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Tu cliente de escritorio se vinculó correctamente.",
                ["balloonDisconnectedTitle"] = "Desconectado",
                ["balloonDisconnectedMsg"] = "El dispositivo se desvinculó de tu cuenta.",
                ["balloonMinimizedTitle"] = "SyvaVo en segundo plano",
                ["balloonMinimizedMsg"] = "El asistente sigue capturando datos en la bandeja.",
                ["trayOpen"] = "Abrir aplicación",
                ["trayExit"] = "Salir",
                ["livePricesUploaded"] = "[VIVO] {0}: +{1} precios enviados ({2})"
            },
            ["PT"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Iniciar com Windows",
                ["unpairedSubtitle"] = "TELEMETRIA DE DESKTOP E CLIENTE DO JOGO",
                ["unpairedHint"] = "Insira o código de pareamento abaixo no site para vincular sua conta.",
                ["pairingCodeLabel"] = "CÓDIGO DE PAREAMENTO",
                ["copyCodeBtn"] = "Copiar código",
                ["codeCopied"] = "Copiado! ✓",
                ["pairInBrowserBtn"] = "Parear no navegador",
                ["waitingApproval"] = "🟡 Aguardando aprovação no site...",
                ["serverError"] = "❌ Não foi possível conectar ao servidor...",
                ["connectionError"] = "❌ Erro de conexão: ",
                ["pairedStatusTag"] = "CONECTADO",
                ["streamProtected"] = "🔒 Transmissão ao vivo e proteção ativas",
                ["capturedStat"] = "CAPTURADOS",
                ["pricesStat"] = "PREÇOS ENVIADOS",
                ["latencyStat"] = "LATÊNCIA",
                ["syncNotice"] = "Os dados do jogo (preços do mercado, ordens, combate) são sincronizados em segundo plano.",
                ["minimizeToTrayBtn"] = "Minimizar para bandeja",
                ["disconnectBtn"] = "✕ Desconectar",
                ["disconnectConfirm"] = "Tem certeza de que deseja desconectar este cliente?",
                ["disconnectTitle"] = "Desconectar conta",
                ["footerWaiting"] = "Conexão: Em espera | Cliente: Online",
                ["footerPaired"] = "Transmissão: Ativa",
                ["footerCloseHint"] = "Clique em [✕] para minimizar",
                ["balloonConnectedTitle"] = "SyvaVo Conectado! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Seu cliente foi vinculado com sucesso à conta.",
                ["balloonDisconnectedTitle"] = "Desconectado",
                ["balloonDisconnectedMsg"] = "Dispositivo desvinculado da conta web.",
                ["balloonMinimizedTitle"] = "SyvaVo em segundo plano",
                ["balloonMinimizedMsg"] = "O aplicativo continua capturando pacotes na bandeja.",
                ["trayOpen"] = "Abrir aplicativo",
                ["trayExit"] = "Sair",
                ["livePricesUploaded"] = "[AO VIVO] {0}: +{1} preços enviados ({2})"
            },
            ["IT"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Avvia all'avvio",
                ["unpairedSubtitle"] = "TELEMETRIA DESKTOP E CLIENT IN GIOCO",
                ["unpairedHint"] = "Inserisci il codice di associazione qui sotto sul sito web.",
                ["pairingCodeLabel"] = "CODICE DI ASSOCIAZIONE",
                ["copyCodeBtn"] = "Copia codice",
                ["codeCopied"] = "Copiato! ✓",
                ["pairInBrowserBtn"] = "Associa nel browser",
                ["waitingApproval"] = "🟡 In attesa di approvazione sul sito...",
                ["serverError"] = "❌ Impossibile raggiungere il server...",
                ["connectionError"] = "❌ Errore di connessione: ",
                ["pairedStatusTag"] = "CONNESSO",
                ["streamProtected"] = "🔒 Flusso in tempo reale e sniffer attivi",
                ["capturedStat"] = "CATTURATI",
                ["pricesStat"] = "PREZZI INVIATI",
                ["latencyStat"] = "LATENZA",
                ["syncNotice"] = "I dati di gioco (prezzi di mercato, ordini, combattimento) si sincronizzano in background.",
                ["minimizeToTrayBtn"] = "Riduci nella barra",
                ["disconnectBtn"] = "✕ Disconnetti",
                ["disconnectConfirm"] = "Sei sicuro di voler scollegare questo client?",
                ["disconnectTitle"] = "Disconnetti account",
                ["footerWaiting"] = "Connessione: In attesa | Client: Online",
                ["footerPaired"] = "Flusso in diretta: Attivo",
                ["footerCloseHint"] = "Fai clic su [✕] per ridurre",
                ["balloonConnectedTitle"] = "SyvaVo Connesso! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Il client desktop è stato collegato con successo.",
                ["balloonDisconnectedTitle"] = "Disconnesso",
                ["balloonDisconnectedMsg"] = "Dispositivo scollegato dal tuo account.",
                ["balloonMinimizedTitle"] = "SyvaVo in background",
                ["balloonMinimizedMsg"] = "L'app continua a catturare pacchetti in background.",
                ["trayOpen"] = "Apri applicazione",
                ["trayExit"] = "Esci",
                ["livePricesUploaded"] = "[LIVE] {0}: +{1} prezzi inviati ({2})"
            },
            ["ZH"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "开机自启",
                ["unpairedSubtitle"] = "桌面遥测与游戏内伴侣客户端",
                ["unpairedHint"] = "请在网站上输入下方的配对代码以绑定您的账号。",
                ["pairingCodeLabel"] = "配对代码 (PAIRING CODE)",
                ["copyCodeBtn"] = "复制代码",
                ["codeCopied"] = "已复制! ✓",
                ["pairInBrowserBtn"] = "在浏览器中配对",
                ["waitingApproval"] = "🟡 正在等待网站确认授权...",
                ["serverError"] = "❌ 无法连接到服务器，正在重试...",
                ["connectionError"] = "❌ 连接错误: ",
                ["pairedStatusTag"] = "已连接",
                ["streamProtected"] = "🔒 实时数据流与数据包嗅探保护已激活",
                ["capturedStat"] = "捕获数据包",
                ["pricesStat"] = "上传物价",
                ["latencyStat"] = "网络延迟",
                ["syncNotice"] = "游戏内数据（市场价格、买卖单、战斗与配装分析）将在后台自动静默同步。",
                ["minimizeToTrayBtn"] = "最小化到托盘",
                ["disconnectBtn"] = "✕ 断开连接",
                ["disconnectConfirm"] = "您确定要解除此桌面客户端与账号的绑定吗？",
                ["disconnectTitle"] = "解除绑定",
                ["footerWaiting"] = "连接: 等待中 | 客户端: 在线",
                ["footerPaired"] = "实时数据流: 已激活",
                ["footerCloseHint"] = "点击 [✕] 最小化至系统托盘",
                ["balloonConnectedTitle"] = "SyvaVo 已成功连接! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "您的桌面客户端已成功绑定到账号。",
                ["balloonDisconnectedTitle"] = "连接已断开",
                ["balloonDisconnectedMsg"] = "设备已从网站账号解绑。",
                ["balloonMinimizedTitle"] = "SyvaVo 正在后台运行",
                ["balloonMinimizedMsg"] = "桌面伴侣正在系统托盘中静默捕获市场数据。",
                ["trayOpen"] = "打开窗口",
                ["trayExit"] = "退出程序",
                ["livePricesUploaded"] = "[实时] {0}: 已上传 +{1} 条物价 ({2})"
            },
            ["TW"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "開機自動啟動",
                ["unpairedSubtitle"] = "桌面遙測與遊戲內伴侶客戶端",
                ["unpairedHint"] = "請在網站上輸入下方的配對代碼以綁定您的帳號。",
                ["pairingCodeLabel"] = "配對代碼 (PAIRING CODE)",
                ["copyCodeBtn"] = "複製代碼",
                ["codeCopied"] = "已複製! ✓",
                ["pairInBrowserBtn"] = "在瀏覽器中配對",
                ["waitingApproval"] = "🟡 正在等待網站確認授權...",
                ["serverError"] = "❌ 無法連線至伺服器，正在重試...",
                ["connectionError"] = "❌ 連線錯誤: ",
                ["pairedStatusTag"] = "已連線",
                ["streamProtected"] = "🔒 即時數據流與數據包嗅探保護已啟動",
                ["capturedStat"] = "擷取數據包",
                ["pricesStat"] = "上傳物價",
                ["latencyStat"] = "網路延遲",
                ["syncNotice"] = "遊戲內數據（市場價格、買賣單、戰鬥與配裝分析）將在後台自動靜默同步。",
                ["minimizeToTrayBtn"] = "最小化到系統列",
                ["disconnectBtn"] = "✕ 中斷連線",
                ["disconnectConfirm"] = "您確定要解除此桌面客戶端與帳號的綁定嗎？",
                ["disconnectTitle"] = "解除綁定",
                ["footerWaiting"] = "連線: 等待中 | 客戶端: 在線",
                ["footerPaired"] = "即時數據流: 已啟動",
                ["footerCloseHint"] = "點擊 [✕] 最小化至系統列",
                ["balloonConnectedTitle"] = "SyvaVo 已成功連線! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "您的桌面客戶端已成功綁定到帳號。",
                ["balloonDisconnectedTitle"] = "連線已中斷",
                ["balloonDisconnectedMsg"] = "裝置已從網站帳號解除綁定。",
                ["balloonMinimizedTitle"] = "SyvaVo 正在背景執行",
                ["balloonMinimizedMsg"] = "桌面伴侶正在系統列中靜默擷取市場數據。",
                ["trayOpen"] = "開啟視窗",
                ["trayExit"] = "結束程式",
                ["livePricesUploaded"] = "[即時] {0}: 已上傳 +{1} 筆物價 ({2})"
            },
            ["KO"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "윈도우 시작 시 실행",
                ["unpairedSubtitle"] = "데스크톱 텔레메트리 & 인게임 컴패니언",
                ["unpairedHint"] = "웹사이트에 아래 페어링 코드를 입력하여 계정을 연결하세요.",
                ["pairingCodeLabel"] = "페어링 코드 (PAIRING CODE)",
                ["copyCodeBtn"] = "코드 복사",
                ["codeCopied"] = "복사됨! ✓",
                ["pairInBrowserBtn"] = "브라우저에서 연결",
                ["waitingApproval"] = "🟡 웹사이트 승인을 기다리는 중...",
                ["serverError"] = "❌ 서버에 연결할 수 없습니다. 재시도 중...",
                ["connectionError"] = "❌ 연결 오류: ",
                ["pairedStatusTag"] = "연결됨",
                ["streamProtected"] = "🔒 실시간 스트림 & 스니퍼 가드 활성화",
                ["capturedStat"] = "패킷 캡처",
                ["pricesStat"] = "시세 전송",
                ["latencyStat"] = "지연 시간",
                ["syncNotice"] = "게임 내 데이터(시장 시세, 주문, 전투 분석)가 백그라운드에서 자동 동기화됩니다.",
                ["minimizeToTrayBtn"] = "트레이로 최소화",
                ["disconnectBtn"] = "✕ 연결 해제",
                ["disconnectConfirm"] = "이 데스크톱 클라이언트의 연결을 해제하시겠습니까?",
                ["disconnectTitle"] = "연결 해제",
                ["footerWaiting"] = "연결: 대기 중 | 클라이언트: 온라인",
                ["footerPaired"] = "실시간 스트림: 활성",
                ["footerCloseHint"] = "[✕] 클릭 시 트레이로 최소화됩니다",
                ["balloonConnectedTitle"] = "SyvaVo 연결 완료! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "데스크톱 클라이언트가 계정에 성공적으로 연결되었습니다.",
                ["balloonDisconnectedTitle"] = "연결 해제됨",
                ["balloonDisconnectedMsg"] = "웹 계정에서 기기 연결이 해제되었습니다.",
                ["balloonMinimizedTitle"] = "SyvaVo 백그라운드 실행 중",
                ["balloonMinimizedMsg"] = "컴패니언이 트레이에서 패킷 캡처를 계속 진행합니다.",
                ["trayOpen"] = "창 열기",
                ["trayExit"] = "종료",
                ["livePricesUploaded"] = "[실시간] {0}: +{1}개 시세 전송 완료 ({2})"
            },
            ["JA"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "起動時に実行",
                ["unpairedSubtitle"] = "デスクトップ・テレメトリ＆ゲーム内クライアント",
                ["unpairedHint"] = "ウェブサイトで以下のペアリングコードを入力して連携してください。",
                ["pairingCodeLabel"] = "ペアリングコード (PAIRING CODE)",
                ["copyCodeBtn"] = "コードをコピー",
                ["codeCopied"] = "コピー完了! ✓",
                ["pairInBrowserBtn"] = "ブラウザで連携",
                ["waitingApproval"] = "🟡 ウェブサイトからの承認を待機中...",
                ["serverError"] = "❌ サーバーに接続できません。再試行中...",
                ["connectionError"] = "❌ 接続エラー: ",
                ["pairedStatusTag"] = "接続済み",
                ["streamProtected"] = "🔒 リアルタイム送信＆スニファー保護が有効",
                ["capturedStat"] = "受信パケット",
                ["pricesStat"] = "相場送信数",
                ["latencyStat"] = "遅延速度",
                ["syncNotice"] = "ゲーム内データ（市場価格、注文、戦闘ログ）はバックグラウンドで自動同期されます。",
                ["minimizeToTrayBtn"] = "トレイに最小化",
                ["disconnectBtn"] = "✕ 連携解除",
                ["disconnectConfirm"] = "このデスクトップクライアントの連携を解除しますか？",
                ["disconnectTitle"] = "連携解除",
                ["footerWaiting"] = "接続: 待機中 | クライアント: オンライン",
                ["footerPaired"] = "ストリーム: アクティブ",
                ["footerCloseHint"] = "[✕] を押すとトレイに格納されます",
                ["balloonConnectedTitle"] = "SyvaVo 連携完了! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "デスクトップクライアントが正常に連携されました。",
                ["balloonDisconnectedTitle"] = "切断されました",
                ["balloonDisconnectedMsg"] = "デバイスの連携が解除されました。",
                ["balloonMinimizedTitle"] = "SyvaVo バックグラウンド実行中",
                ["balloonMinimizedMsg"] = "トレイでパケット収集を継続しています。",
                ["trayOpen"] = "アプリを開く",
                ["trayExit"] = "終了",
                ["livePricesUploaded"] = "[リアルタイム] {0}: +{1}件の価格を送信 ({2})"
            },
            ["ID"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "Mulai saat Boot",
                ["unpairedSubtitle"] = "TELEMETRI DESKTOP & KLIEN DALAM GAME",
                ["unpairedHint"] = "Masukkan kode pairing di bawah pada situs web untuk menautkan akun Anda.",
                ["pairingCodeLabel"] = "KODE PAIRING",
                ["copyCodeBtn"] = "Salin Kode",
                ["codeCopied"] = "Disalin! ✓",
                ["pairInBrowserBtn"] = "Tautkan di Browser",
                ["waitingApproval"] = "🟡 Menunggu persetujuan situs web...",
                ["serverError"] = "❌ Tidak dapat menghubungi server. Mencoba lagi...",
                ["connectionError"] = "❌ Kesalahan koneksi: ",
                ["pairedStatusTag"] = "TERHUBUNG",
                ["streamProtected"] = "🔒 Aliran Langsung & Penjaga Sniffer Aktif",
                ["capturedStat"] = "DITANGKAP",
                ["pricesStat"] = "HARGA TERKIRIM",
                ["latencyStat"] = "LATENSI",
                ["syncNotice"] = "Data dalam game (Harga pasar, pesanan, pertempuran) disinkronkan di latar belakang.",
                ["minimizeToTrayBtn"] = "Kecilkan ke Baki",
                ["disconnectBtn"] = "✕ Putuskan",
                ["disconnectConfirm"] = "Apakah Anda yakin ingin memutuskan tautan klien desktop ini?",
                ["disconnectTitle"] = "Putuskan Akun",
                ["footerWaiting"] = "Koneksi: Siaga | Klien: Online",
                ["footerPaired"] = "Aliran Langsung: Aktif",
                ["footerCloseHint"] = "Klik [✕] untuk meminimalkan ke baki",
                ["balloonConnectedTitle"] = "SyvaVo Terhubung! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "Klien desktop berhasil ditautkan ke akun Anda.",
                ["balloonDisconnectedTitle"] = "Terputus",
                ["balloonDisconnectedMsg"] = "Perangkat diputuskan dari akun web.",
                ["balloonMinimizedTitle"] = "SyvaVo di Latar Belakang",
                ["balloonMinimizedMsg"] = "Pendamping terus menangkap paket di latar belakang.",
                ["trayOpen"] = "Buka Pendamping",
                ["trayExit"] = "Keluar",
                ["livePricesUploaded"] = "[LANGSUNG] {0}: +{1} harga terkirim ({2})"
            },
            ["AR"] = new Dictionary<string, string> {
                ["startupCheckbox"] = "تشغيل مع بدء النظام",
                ["unpairedSubtitle"] = "تتبع سطح المكتب وعميل اللعبة الداخلي",
                ["unpairedHint"] = "أدخل رمز الاقتران أدناه على الموقع الإلكتروني لربط حسابك.",
                ["pairingCodeLabel"] = "رمز الاقتران (PAIRING CODE)",
                ["copyCodeBtn"] = "نسخ الرمز",
                ["codeCopied"] = "تم النسخ! ✓",
                ["pairInBrowserBtn"] = "ربط في المتصفح",
                ["waitingApproval"] = "🟡 في انتظار تأكيد الموقع...",
                ["serverError"] = "❌ تعذر الاتصال بالخادم. إعادة المحاولة...",
                ["connectionError"] = "❌ خطأ في الاتصال: ",
                ["pairedStatusTag"] = "متصل",
                ["streamProtected"] = "🔒 البث المباشر وحماية الحزم نشطة",
                ["capturedStat"] = "الحزم الملتقطة",
                ["pricesStat"] = "الأسعار المرسلة",
                ["latencyStat"] = "التأخير",
                ["syncNotice"] = "تتم مزامنة بيانات اللعبة (أسعار السوق، الأوامر، القتال) بصمت في الخلفية.",
                ["minimizeToTrayBtn"] = "تصغير إلى شريط المهام",
                ["disconnectBtn"] = "✕ قطع الاتصال",
                ["disconnectConfirm"] = "هل أنت متأكد من رغبتك في إلغاء ربط هذا التطبيق بحسابك؟",
                ["disconnectTitle"] = "قطع الاتصال",
                ["footerWaiting"] = "الاتصال: انتظار | العميل: متصل",
                ["footerPaired"] = "البث المباشر: نشط",
                ["footerCloseHint"] = "انقر [✕] للتصغير إلى شريط المهام",
                ["balloonConnectedTitle"] = "تم اتصال SyvaVo! ⚔\uFE0F",
                ["balloonConnectedMsg"] = "تم ربط عميل سطح المكتب بحسابك بنجاح.",
                ["balloonDisconnectedTitle"] = "تم قطع الاتصال",
                ["balloonDisconnectedMsg"] = "تم إلغاء ربط الجهاز من حسابك.",
                ["balloonMinimizedTitle"] = "SyvaVo يعمل في الخلفية",
                ["balloonMinimizedMsg"] = "يستمر التطبيق في التقاط البيانات بصمت.",
                ["trayOpen"] = "فتح التطبيق",
                ["trayExit"] = "خروج",
                ["livePricesUploaded"] = "[مباشر] {0}: تم إرسال +{1} سعر ({2})"
            }
        };
    }
}
