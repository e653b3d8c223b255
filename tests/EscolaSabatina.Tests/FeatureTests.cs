using System.Text.RegularExpressions;
using Android;
using Android.Content;
using Android.Support.V4.Content;
using EscolaSabatina.Android;
using Xunit;

namespace EscolaSabatina.Tests
{
    /// <summary>One test a feature, driven as the launcher drives the app.</summary>
    public class FeatureTests
    {
        static readonly string Ano = Phone.Ano;

        static Phone Week(Phone phone = null)
        {
            phone = phone ?? new Phone();
            phone.WaitFor("Lição 2  Atual");
            phone.Run("click \"Lição 2  Atual\"");
            phone.WaitFor("L2 dia 6");
            return phone;
        }

        static Phone Day(int dia)
        {
            var phone = new Phone();
            phone.WaitForUpdater();
            Week(phone);
            phone.Run("item fragment_home_list " + dia);
            phone.WaitFor("Primeiro L2D" + dia);
            return phone;
        }

        static string Number(string screen, string pattern)
        {
            return Regex.Match(screen, "(#\\d+) " + pattern).Groups[1].Value;
        }

        [Fact]
        public void Start_shows_toolbar_drawer_and_the_current_quarter_marks_today_and_sets_the_alarm()
        {
            using (var phone = new Phone())
            {
                var screen = phone.WaitFor("Lição 2  Atual");
                Assert.Contains("toolbar Toolbar", screen);
                Assert.Contains("lblTitle TextView \"Lição 1  Primeira\" size=16", screen);
                Assert.True(Parametro.EstudouLicao(phone.Context));
                phone.Run("home");
                Assert.Contains("menu_item_licaoantiga MenuItem \"Lição antiga\"", phone.Run("dump"));
                Phone.Until(() => Parametro.DownloadDate(phone.Context) == DateTime.Today);
                Assert.Equal(DateTime.Today, Parametro.DownloadDate(phone.Context));
            }
        }

        [Fact]
        public void Current_quarter_lists_this_years_quarters_and_another_chosen_reloads()
        {
            using (var phone = new Phone())
            {
                var screen = phone.WaitFor("Lição 2  Atual");
                Assert.Contains("\"4º Trimestre " + Ano + "\" items=[4º Trimestre " + Ano + " | 3º Trimestre " + Ano + "]", screen);
                phone.Run("select spinner_trimestre 1");
                screen = phone.WaitFor("Lição 4  Antiga");
                Assert.DoesNotContain("Lição 2  Atual", screen);
            }
        }

        [Fact]
        public void Week_shows_the_lessons_days_once_and_a_lesson_without_days_the_no_lesson_dialog()
        {
            using (var phone = new Phone())
            {
                phone.WaitForUpdater();
                var screen = Week(phone).Run("dump");
                Assert.Contains("txt_home_titulo TextView \"Lição 2 - Atual\"", screen);
                Assert.Equal(7, Regex.Matches(screen, "\\[row \\d\\] lblTitle TextView \"L2 dia").Count);
                Assert.Contains("FlatButton \"Discusão\"", screen);
                Assert.Contains("FlatButton \"Videos\"", screen);
                phone.Run("back");
                phone.WaitFor("Lição 3  Sem dias");
                phone.Run("click \"Lição 3  Sem dias\"");
                screen = phone.WaitFor("Nenhuma lição foi encontrada");
                Assert.Contains("Button \"Sim\"", screen);
            }
        }

        [Fact]
        public void Day_highlights_shows_the_passage_and_keeps_the_answer()
        {
            using (var phone = Day(0))
            {
                var screen = phone.Run("dump");
                Assert.Contains("licaotab_title TextView \"L2 dia 0\"", screen);
                Assert.Contains("btn_share ImageButton", screen);
                phone.Run("longclick \"Primeiro L2D0\"");
                Assert.Contains("\"Primeiro L2D0\" hint=\"#FFFF99\" size=16 bg=#FFFF99", phone.Run("dump"));
                phone.Run("click \"Pergunta L2D0\"");
                Assert.Contains("alert_message_text TextView \"Passagem L2D0\"", phone.Run("dump"));
                phone.Run("ok");
                phone.Run("type " + Number(phone.Run("dump"), "- EditText") + " Minha resposta");
                Phone.Until(() => new PerguntaDatabase(phone.Context).Get("PL2D0").Resposta == "Minha resposta");
                Assert.Equal("Minha resposta", new PerguntaDatabase(phone.Context).Get("PL2D0").Resposta);

                phone.Run("back");
                phone.WaitFor("L2 dia 6");
                phone.Run("item fragment_home_list 0");
                screen = phone.WaitFor("Primeiro L2D0");
                Assert.Contains("\"Primeiro L2D0\" hint=\"#FFFF99\" size=16 bg=#FFFF99", screen);
                phone.Run("longclick \"Primeiro L2D0\"");
                Assert.Contains("\"Primeiro L2D0\" hint=\"#FFFFFF\" size=16 bg=#FFFFFF", phone.Run("dump"));
                Assert.False(new SelectTextDatabase(phone.Context).IsSelect("<p>Primeiro L2D0</p>"));
            }
        }

        [Fact]
        public void Audio_player_plays_and_stops_on_a_day_with_audio_only()
        {
            using (var phone = Day(0))
            {
                var play = Number(phone.Run("dump"), "- ImageButton image=play");
                phone.Run("click " + play);
                Phone.Until(() => Regex.IsMatch(Device.Dump(), "TextView \"00:(0[1-9]|[1-5][0-9])\""));
                var screen = phone.Run("dump");
                Assert.Matches("TextView \"00:(0[1-9]|[1-5][0-9])\"", screen);
                Assert.Contains("ImageButton image=stop", screen);
                Assert.Contains("SeekBar progress=", screen);
                phone.Run("click " + play);
                Assert.Contains("ImageButton image=play", phone.Run("dump"));
                phone.Run("back");
                phone.WaitFor("L2 dia 6");
                phone.Run("item fragment_home_list 1");
                Assert.DoesNotContain("image=play", phone.WaitFor("Primeiro L2D1"));
            }
        }

        [Fact]
        public void Share_starts_a_chooser_with_the_lesson_and_closes_the_progress()
        {
            using (var phone = Day(0))
            {
                phone.Run("click btn_share");
                var screen = phone.WaitFor("started android.intent.action.CHOOSER");
                Assert.Contains("type=text/plain text=L2 dia 0 / Primeiro L2D0 / Segundo L2D0 / https://play.google.com/store/apps/details?id=com.velnedex.escolasabatina_adole", screen);
                Phone.Until(() => !Device.Dump().Contains("dialog"));
                Assert.DoesNotContain("dialog", phone.Run("dump"));
            }
        }

        [Fact]
        public void Old_lessons_list_the_quarters_and_show_the_whole_week_or_the_not_published_dialog()
        {
            using (var phone = new Phone())
            {
                phone.WaitForUpdater();
                phone.Run("menu menu_item_licaoantiga");
                var screen = phone.WaitFor("Lição 1  Primeira");
                Assert.Contains("items=[4º Trimestre " + Ano + " | 4º Trimestre " + (int.Parse(Ano) - 1) + " | 3º Trimestre " + Ano + "]", screen);
                phone.Run("click \"Lição 2  Atual\"");
                screen = phone.WaitFor("L2 dia 6");
                Assert.Contains("TextView \"L2 dia 0\" size=20", screen);
                Assert.Contains("\"Segundo L2D3\"", screen);
                phone.Run("longclick \"Segundo L2D3\"");
                Assert.True(new SelectTextDatabase(phone.Context).IsSelect("<p>Segundo L2D3</p>"));
                phone.Run("click \"Pergunta L2D3\"");
                Assert.Contains("\"Passagem L2D3\"", phone.Run("dump"));
                phone.Run("ok");

                phone.Run("menu menu_item_licaoantiga");
                phone.WaitFor("Lição 3  Sem dias");
                phone.Run("click \"Lição 3  Sem dias\"");
                phone.WaitFor("Esta lição ainda não foi publicada");
                phone.StopPortal();
                phone.Run("ok");
                phone.WaitFor("Esta lição ainda não foi publicada");
            }
        }

        [Fact]
        public void Videos_list_and_open_the_chosen_one()
        {
            using (var phone = Week())
            {
                phone.Run("click \"Videos\"");
                phone.WaitFor("\"Video B\"");
                phone.Run("item videosListView 1");
                Assert.Contains("started android.intent.action.VIEW data=http://videos.example/b", phone.Run("dump"));
            }
        }

        [Fact]
        public void Podcasts_list_the_feeds_episodes_and_open_one()
        {
            using (var phone = new Phone())
            {
                phone.WaitFor("Lição 2  Atual");
                phone.OnUi(() => HomeActivity.OnStarFragment(new AudioFragment()));
                var screen = phone.WaitFor("Podcast manacomcevada");
                Assert.Contains("[group 0] - LinearLayout", screen);
                Assert.Contains("textView_podcast_name TextView \"Podcast RNT_LB\"", screen);
                Assert.Contains("[child 1 0] textView_podcast TextView \"Fri - 04/12 - Episódio ContraculturaNT\"", screen);
                phone.WaitFor("image_podcast ImageView image=bitmap");
                phone.Run("child fragment_audio_ex_listview 1 0");
                Assert.Contains("started android.intent.action.VIEW data=http://portal.example/audio/ContraculturaNT.mp3 type=audio/*", phone.Run("dump"));
            }
            using (var phone = new Phone(change: d => d["podcasts"] = ((IEnumerable<object>)d["podcasts"]).Skip(1).ToList()))
            {
                phone.WaitFor("Lição 2  Atual");
                phone.OnUi(() => HomeActivity.OnStarFragment(new AudioFragment()));
                Assert.DoesNotContain("[group 2]", phone.WaitFor("Podcast manacomcevada"));
            }
        }

        [Fact]
        public void Discussion_creates_the_account_lists_sends_censors_and_lets_the_moderator_delete()
        {
            using (var phone = Week())
            {
                phone.Run("click \"Discusão\"");
                phone.WaitFor("\"Criar Conta\"");
                phone.Run("type txtNome Maria");
                phone.Run("ok");
                Assert.Contains("\"Nome e Email devem ser informados.\"", phone.Run("dump"));
                phone.Run("ok");

                phone.Run("back");
                Week(phone).Run("click \"Discusão\"");
                phone.Run("type txtNome Maria");
                phone.Run("type txtEmail moderador@portal.example");
                phone.Run("ok");
                phone.WaitFor("chatmessage_message TextView \"Primeiro comentário\"");
                phone.Run("type textMessage Olá turma");
                phone.Run("click buttonSend");
                phone.WaitFor("chatsend_message TextView \"Olá turma\"");
                Phone.Until(() => new RestService(phone.Context).GetMessage("L2", 0).Any(m => m.Text == "Olá turma"));
                Assert.Contains(new RestService(phone.Context).GetMessage("L2", 0), m => m.Text == "Olá turma" && m.Nome == "Maria");

                phone.Run("type textMessage que MÉRDA");
                phone.Run("click buttonSend");
                Assert.Contains("palavraas sensuradas", phone.Run("dump"));
                phone.Run("back");

                phone.Run("longitem listViewComentarios 0");
                Assert.DoesNotContain("\"Excluir messagem\"", phone.Run("dump"));
                phone.Run("account moderador@portal.example");
                phone.Run("longitem listViewComentarios 0");
                Assert.Contains("\"Excluir messagem\"", phone.Run("dump"));
                phone.Run("ok");
                var lista = new RestService(phone.Context).GetMessage("L2", 0);
                Assert.DoesNotContain(lista, m => m.Guid == "C1");
                Assert.DoesNotContain(lista, m => m.Text.Contains("MÉRDA"));

                phone.StopPortal();
                phone.Run("type textMessage Sem rede");
                phone.Run("click buttonSend");
                Assert.DoesNotContain("chatsend_message TextView \"Sem rede\"", phone.WaitFor("Não foi possível enviar o comentario"));
            }
        }

        [Fact]
        public void Settings_keep_the_options_and_font_size_and_erase_the_data()
        {
            using (var phone = new Phone())
            {
                phone.WaitForUpdater();
                phone.Run("menu menu_item_config");
                var screen = phone.WaitFor("fragment_configuracao_rad_fontsize Spinner \"16\"");
                Assert.Contains("fragment_configuracao_rad_download RadioButton \"Download automático\" size=14 checked", screen);
                phone.Run("click fragment_configuracao_rad_alertadiario");
                Assert.False(Parametro.AlertaDiario(phone.Context));
                Assert.True(Parametro.Download(phone.Context));
                Assert.Contains("fragment_configuracao_rad_alertadiario RadioButton \"Alerta diário\" size=14 unchecked", phone.Run("dump"));
                phone.Run("click fragment_configuracao_rad_alertadiario");
                Assert.True(Parametro.AlertaDiario(phone.Context));
                phone.Run("select fragment_configuracao_rad_fontsize 5");
                Assert.Equal(24, Parametro.FontSize(phone.Context));

                phone.Run("click fragment_configuracao_btnerase");
                phone.WaitFor("Deseja apagar");
                phone.Run("ok");
                Assert.Empty(new LicaoDiaDatabase(phone.Context).List());
                Assert.Empty(new TrimestreDatabase(phone.Context).List());
                Assert.Empty(new LicaoDatabase(phone.Context).List());
                Assert.Empty(new PerguntaDatabase(phone.Context).List());

                phone.Run("back");
                Assert.Contains("lblTitle TextView \"Lição 2  Atual\" size=24", phone.WaitFor("Lição 2  Atual"));
            }
        }

        [Fact]
        public void About_shows_the_portals_text_else_the_default()
        {
            using (var phone = new Phone())
            {
                phone.WaitForUpdater();
                phone.Run("menu menu_item_sobre");
                phone.WaitFor("sobre_para_webview WebView page=\"Sobre do portal\"");
            }
            using (var phone = new Phone(withPortal: false))
            {
                phone.Run("menu menu_item_sobre");
                phone.WaitFor("page=\"Developed by Example Studio. / Responsible Jane Doe\"");
            }
        }

        [Fact]
        public void Back_goes_to_the_week_from_a_day_videos_and_podcasts_to_the_list_elsewhere_and_closes_from_the_list()
        {
            using (var phone = Day(1))
            {
                phone.Run("back");
                phone.WaitFor("fragment_home_list ListView");
                phone.Run("click \"Videos\"");
                phone.Run("back");
                phone.WaitFor("fragment_home_list ListView");
                phone.OnUi(() => HomeActivity.OnStarFragment(new AudioFragment()));
                phone.Run("back");
                phone.WaitFor("fragment_home_list ListView");
                phone.Run("menu menu_item_config");
                phone.Run("back");
                phone.WaitFor("listlicao_licao ListView");
                phone.Run("back");
                Assert.Contains("(the app is closed)", phone.Run("dump"));
            }
        }

        class Receiver : BroadcastReceiver
        {
            public int? ResultCode;
            public override void OnReceive(Context context, Intent intent) { ResultCode = intent.GetIntExtra("resultCode", 0); }
        }

        [Fact]
        public void Daily_updater_saves_the_passport_quarters_and_latest_lesson_then_reminds_and_broadcasts()
        {
            using (var phone = new Phone())
            {
                phone.WaitForUpdater();
                Assert.Equal(DateTime.Today, Parametro.DataAtualizacaoPassport(phone.Context));
                Assert.Equal(DateTime.Today, Parametro.DownloadDate(phone.Context));
                Assert.Equal(3, new TrimestreDatabase(phone.Context).List().Count);
                Assert.Equal(7, new LicaoDiaDatabase(phone.Context).GetToLicao("L2").Count);
                Assert.DoesNotContain("notification", phone.Run("dump"));

                var receiver = new Receiver();
                LocalBroadcastManager.GetInstance(phone.Context).RegisterReceiver(receiver, new IntentFilter(UpdaterServiceManager.ACTION));
                Parametro.EstudouLicao(phone.Context, DateTime.Today.AddDays(-1));
                new UpdaterServiceReceiver().OnReceive(phone.Context, new Intent(phone.Context, typeof(UpdaterServiceReceiver)));
                phone.WaitFor("notification 9999 \"Escola Sabatina\" \"Você ainda não estudou a lição de hoje.\"");
                Phone.Until(() => receiver.ResultCode != null);
                Assert.Equal(-1, receiver.ResultCode);
            }
        }
    }
}
