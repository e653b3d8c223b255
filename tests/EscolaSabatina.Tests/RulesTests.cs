/*
 * Unit tests pin down the app's rules: a list helper, the profanity check, stored settings, the
 * local databases, feed parsing, account lookup and behaviour when the portal is unreachable. Each
 * test that touches Android state opens its own Phone in a using block, so it is disposed when the
 * test ends. Passing withPortal: false runs without the server, while the feed test uses the
 * default Phone.
 */
using Android;
using EscolaSabatina.Android;
using Xunit;

namespace EscolaSabatina.Tests
{
    /// <summary>The rules, branches and error paths that the features rest on.</summary>
    public class RulesTests
    {
        [Fact]
        public void DistinctBy_keeps_the_first_of_equal_items_in_order()
        {
            // The comparer treats items with the same first letter as equal, so b2 is dropped
            // after b1 and a2 after a1, leaving the first item for each letter in its original
            // order.
            var itens = new[] { "b1", "a1", "b2", "c1", "a2" }.DistinctBy((x, y) => x[0] == y[0]).ToList();
            Assert.Equal(new[] { "b1", "a1", "c1" }, itens);
        }

        [Fact]
        public void IsPalavao_finds_whole_words_whatever_the_case_and_accents()
        {
            // Upper case and an accent still match, so the check must compare without regard to
            // case or diacritics.
            Assert.True(Util.IsPalavao("Que MÉRDA de dia"));
            Assert.True(Util.IsPalavao("porra!"));
            // A longer word that only contains a listed word is not a hit, and an empty string
            // gives false.
            Assert.False(Util.IsPalavao("Tenha cuidado com a computação"));
            Assert.False(Util.IsPalavao(""));
        }

        [Fact]
        public void Parametro_gives_defaults_until_saved_and_downloads_once_a_day_when_on()
        {
            using (var phone = new Phone(withPortal: false))
            {
                var c = phone.Context;
                // Waits until startup has set the download date to today, so that write cannot
                // race the IsDownload checks below.
                Phone.Until(() => Parametro.DownloadDate(c) == DateTime.Today);
                Assert.Equal(16, Parametro.FontSize(c));
                Parametro.FontSize(c, "20");
                Assert.Equal(20, Parametro.FontSize(c));
                // A value that does not parse as a number reads back as the default 16, not as the
                // last good value 20.
                Parametro.FontSize(c, "grande");
                Assert.Equal(16, Parametro.FontSize(c));

                Assert.True(Parametro.AlertaDiario(c));
                Parametro.AlertaDiario(c, false);
                Assert.False(Parametro.AlertaDiario(c));

                // A download is due only when downloading is on and the stored date is before
                // today: today gives false, yesterday gives true, and switching downloads off
                // gives false again.
                Assert.False(Parametro.IsDownload(c));
                Parametro.DownloadDate(c, DateTime.Today.AddDays(-1));
                Assert.True(Parametro.IsDownload(c));
                Parametro.Download(c, false);
                Assert.False(Parametro.IsDownload(c));

                // The lesson counts as studied only when the stored date is today, so yesterday's
                // mark reads back false.
                Parametro.EstudouLicao(c, DateTime.Today.AddDays(-1));
                Assert.False(Parametro.EstudouLicao(c));
                Parametro.EstudouLicao(c, DateTime.Today);
                Assert.True(Parametro.EstudouLicao(c));
            }
        }

        [Fact]
        public void Databases_update_the_item_with_the_same_guid_and_keep_the_answer()
        {
            using (var phone = new Phone(withPortal: false))
            {
                var dias = new LicaoDiaDatabase(phone.Context);
                dias.SaveItens(new List<LicaoDia> { new LicaoDia { Guid = "D1", GuidLicao = "X", Titulo = "antigo" } });
                // D1 is saved again with the same Guid, so it is updated rather than duplicated;
                // GetToLicao("X") returns only D1 and D2, leaving out D3, which belongs to Y.
                dias.SaveItens(new List<LicaoDia> { new LicaoDia { Guid = "D1", GuidLicao = "X", Titulo = "novo" }, new LicaoDia { Guid = "D2", GuidLicao = "X" }, new LicaoDia { Guid = "D3", GuidLicao = "Y" } });
                var lista = dias.GetToLicao("X");
                Assert.Equal(2, lista.Count);
                Assert.Equal("novo", lista.Single(d => d.Guid == "D1").Titulo);

                var perguntas = new PerguntaDatabase(phone.Context);
                perguntas.SaveItens(new List<Pergunta> { new Pergunta { Guid = "P1", Questao = "antiga" } });
                // The answer is stored by the row ID that Get returns, and re-saving the question
                // by Guid replaces its text but keeps that answer.
                perguntas.RespoderPergunta("resposta", perguntas.Get("P1").ID);
                perguntas.SaveItens(new List<Pergunta> { new Pergunta { Guid = "P1", Questao = "nova" } });
                Assert.Equal("nova", perguntas.Get("P1").Questao);
                Assert.Equal("resposta", perguntas.Get("P1").Resposta);

                var trimestres = new TrimestreDatabase(phone.Context);
                trimestres.SaveItens(new List<Trimestre> { new Trimestre { Guid = "T1", Title = "1º Trimestre" } });
                // Trimestres with the same Title replace one another whatever their Guid, through
                // both SaveItens and SaveItem, so only the last one, T3, remains.
                trimestres.SaveItens(new List<Trimestre> { new Trimestre { Guid = "T2", Title = "1º Trimestre" } });
                trimestres.SaveItem(new Trimestre { Guid = "T3", Title = "1º Trimestre" });
                Assert.Equal("T3", Assert.Single(trimestres.List()).Guid);
            }
        }

        [Fact]
        public void Rss_feed_is_read_into_a_podcast_and_an_unknown_feed_gives_null()
        {
            using (var phone = new Phone())
            {
                // The channel's fields map to Title, Description and ImageUrl, and its single item
                // supplies the episode's file URL and publication date.
                var podcast = new RestService(phone.Context).GetPodCast("http://feeds.feedburner.com/RNT_LB?format=xml");
                Assert.Equal("Podcast RNT_LB", podcast.Title);
                Assert.Equal("Sobre RNT_LB", podcast.Description);
                Assert.Equal("http://feeds.feedburner.com/images/RNT_LB.png", podcast.ImageUrl);
                var episodio = Assert.Single(podcast.Episodes);
                Assert.Equal("http://portal.example/audio/RNT_LB.mp3", episodio.FileUrl);
                Assert.Equal(new DateTime(2026, 12, 4), episodio.PublicationDate.Date);
                // A feed address that yields no feed returns null rather than an empty podcast.
                Assert.Null(new RestService(phone.Context).GetPodCast("http://feeds.feedburner.com/Nenhum?format=xml"));
            }
        }

        [Fact]
        public void Email_is_the_devices_google_account_else_empty()
        {
            using (var phone = new Phone(withPortal: false))
            {
                // Only an account of type com.google is returned; with no account, or only one of
                // another type, the result is the empty string.
                Assert.Equal("", EsAuth.GetEmail());
                Device.AddAccount("outro@example.com", "com.example");
                Assert.Equal("", EsAuth.GetEmail());
                Device.AddAccount("maria@gmail.com", "com.google");
                Assert.Equal("maria@gmail.com", EsAuth.GetEmail());
            }
        }

        [Fact]
        public void Without_the_portal_the_calls_give_null_and_the_list_ends_in_the_no_internet_dialog()
        {
            using (var phone = new Phone(withPortal: false))
            {
                var rest = new RestService(phone.Context);
                // With no portal, each of these calls returns null rather than throwing.
                Assert.Null(rest.GetTrimestres());
                Assert.Null(rest.GetLicoes("T4"));
                Assert.Null(rest.GetLicaoConteudo("L2"));
                Assert.Null(rest.GetVideos());
                Assert.Null(rest.GetMessage("L2", 0));
                Assert.Null(rest.SobreAppicativo());
                // The lessons list reacts to the failed load with a popup that offers Tentar
                // novamente and Cancelar, and WaitFor returns the screen text once the message
                // appears.
                var screen = phone.WaitFor("txt_popup TextView \"Não foi possível carregar as lições.", 10000);
                Assert.Contains("Button \"Tentar novamente\"", screen);
                Assert.Contains("Button \"Cancelar\"", screen);
            }
        }
    }
}
