using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Android;
using Android.Content;
using Looper = Android.OS.Looper;
using EscolaSabatina.Android;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EscolaSabatina.Tests
{
    /// <summary>
    /// A new install of the app, started as the launcher starts it, with the portal stand-in on the test's own data:
    /// this year's quarters 3 and 4 and last year's 4th; in the 4th, Lição 1 (last week), Lição 2 (this week, day 0 with audio)
    /// and Lição 3 (no days); in the 3rd, Lição 4. One question a day, two videos, one comment, three podcasts.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// Read once when the type loads, so every phone in a run builds its quarters with the same
        /// year.
        /// </summary>
        public static readonly string Ano = DateTime.Today.Year.ToString();
        readonly Process portal;

        public Phone(bool withPortal = true, Action<Dictionary<string, object>> change = null, bool start = true)
        {
            // A fresh temporary home per phone makes each one a new install. The app's files land
            // under HOME or XDG_DOCUMENTS_DIR, so both point here.
            var home = Directory.CreateTempSubdirectory("escolasabatina").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            // Clears static state left by the previous phone in this process. This is why the
            // assembly turns off test parallelization. If the private field is renamed, GetField
            // returns null and this line throws.
            typeof(DB).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            HomeFragment.Licao = null;
            ComentarioFragment.User = null;
            // Taken even without a portal, so the proxy never reaches the real network. The port
            // is freed before use, so another process could take it first.
            var port = FreePort();
            if (withPortal)
            {
                var data = Data();
                change?.Invoke(data);
                var file = Path.Combine(home, "data.json");
                File.WriteAllText(file, JsonConvert.SerializeObject(data));
                var root = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "EscolaSabatina.sln"))) root = Path.GetDirectoryName(root);
                // Uses the newest Portal.dll under any build configuration, found by walking up to
                // the solution folder.
                var dll = Directory.GetFiles(Path.Combine(root, "stubs", "Portal", "bin"), "Portal.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First();
                portal = Process.Start(new ProcessStartInfo("dotnet", new[] { dll, file, port.ToString() }) { RedirectStandardOutput = true });
                portal.OutputDataReceived += (s, e) => { };
                portal.BeginOutputReadLine();
                // Until gives up silently after 20 s. A portal that never starts only shows up
                // later as failed calls.
                Until(() => { try { using (new TcpClient("127.0.0.1", port)) return true; } catch { return false; } });
            }
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
            if (start) Device.Start(typeof(HomeActivity).Assembly);
        }

        public Context Context { get { return global::Android.App.Application.Context; } }

        /// <summary>The portal goes away, as when the network drops.</summary>
        public void StopPortal() { portal.Kill(); portal.WaitForExit(); }

        public string Run(string command)
        {
            var output = Device.Run(command);
            Assert.DoesNotContain("error:", output);
            return output;
        }

        /// <summary>Waits until the screen shows the text, and gives the screen.</summary>
        public string WaitFor(string text, int milliseconds = 20000)
        {
            string screen = null;
            // Until never fails by itself, so the assert reports the last screen seen.
            Until(() => (screen = Device.Dump()).Contains(text), milliseconds);
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>Waits until the daily updater, started with the app, has saved the passport, the quarters and this week's lesson.</summary>
        public void WaitForUpdater()
        {
            // Three quarters in the data. PL2D6 is the question of Lição 2's last day. Sobre comes
            // from the passport.
            Until(() => new TrimestreDatabase(Context).List().Count == 3 && new PerguntaDatabase(Context).Get("PL2D6") != null && new ParametroDatabase(Context).GetItem("Sobre") != null);
        }

        /// <summary>
        /// Idle runs what the action posted before the test goes on.
        /// </summary>
        public void OnUi(Action action) { Looper.Invoke(() => { action(); return 0; }); Looper.Idle(); }

        public static void Until(Func<bool> condition, int milliseconds = 20000)
        {
            // The condition is checked at least once, then every 100 ms. On timeout this returns
            // without failing.
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end) Thread.Sleep(100);
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Dictionary<string, object> Data()
        {
            var today = DateTime.Today;
            var anterior = (DateTime.Today.Year - 1).ToString();
            // Day offsets are relative to today. Lição 1 covers -10..-4, which is last week. Lição
            // 2 covers -3..3, which includes today. Lição 3's offset is unused because it gets no
            // days. Numero drops the leading letter: "L2" gives "2".
            var licoes = new[] { ("L1", "T4", "Lição 1 - Primeira", -10), ("L2", "T4", "Lição 2 - Atual", -3), ("L3", "T4", "Lição 3 - Sem dias", 4), ("L4", "T3", "Lição 4 - Antiga", -100) };
            // 3 lessons × 7 days gives 21 days and 21 questions. Only L2D0 has audio.
            var dias = licoes.Where(l => l.Item1 != "L3").SelectMany(l => Enumerable.Range(0, 7).Select(i => new
            {
                Guid = l.Item1 + "D" + i, GuidLicao = l.Item1, Data = today.AddDays(l.Item4 + i), Titulo = l.Item1 + " dia " + i,
                Content = "<p>Primeiro " + l.Item1 + "D" + i + "</p><p>Segundo " + l.Item1 + "D" + i + "</p>",
                Audio = l.Item1 + "D" + i == "L2D0" ? "http://portal.example/audio/L2D0.mp3" : null
            })).ToList();
            // Feed names are matched against the feedburner paths the app requests.
            var feeds = new[] { "RNT_LB", "ContraculturaNT", "manacomcevada" };
            return new Dictionary<string, object>
            {
                ["trimestres"] = new[]
                {
                    new { Title = "3º Trimestre " + Ano, Ano, Numero = "3", Guid = "T3" },
                    new { Title = "4º Trimestre " + Ano, Ano, Numero = "4", Guid = "T4" },
                    new { Title = "4º Trimestre " + anterior, Ano = anterior, Numero = "4", Guid = "TA" }
                },
                ["licoes"] = licoes.Select(l => new { Guid = l.Item1, GuidCategory = l.Item2, Numero = l.Item1.Substring(1), Type = "3", Title = l.Item3 }),
                ["licaoDias"] = dias,
                ["perguntas"] = dias.Select(d => new { Guid = "P" + d.Guid, Questao = "Pergunta " + d.Guid, Passagem = "Passagem " + d.Guid, GuidLicaoDia = d.Guid }),
                ["videos"] = new[] { new { Titulo = "Video A", Url = "http://videos.example/a", Guid = "VA", GuidLicao = "L2" }, new { Titulo = "Video B", Url = "http://videos.example/b", Guid = "VB", GuidLicao = "L2" } },
                ["comentarios"] = new[] { new { Id = 1, Text = "Primeiro comentário", Nome = "Ana", Data = today, GuidLicao = "L2", Guid = "C1", GuidUser = "U1", Aprovado = true } },
                ["passport"] = new Dictionary<string, string> { ["Sobre"] = "<p>Sobre do portal</p>", ["ads_banner"] = "", ["ads_intersticial"] = "" },
                ["podcasts"] = feeds.Select(f => new
                {
                    Feed = f, Title = "Podcast " + f, Description = "Sobre " + f, ImageUrl = "http://feeds.feedburner.com/images/" + f + ".png",
                    Episodes = new[] { new { Title = "Episódio " + f, FileUrl = "http://portal.example/audio/" + f + ".mp3", PublicationDate = new DateTime(2026, 12, 4, 10, 0, 0) } }
                })
            };
        }

        public void Dispose()
        {
            Device.Stop();
            // The portal may already be gone after StopPortal.
            if (portal != null && !portal.HasExited) portal.Kill();
        }
    }
}
