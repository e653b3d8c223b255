/*
 * Fetches app data over HTTP. The JSON calls build a service URL from BaseUrl and hand it to
 * GetObject, which blocks on the shared client and deserializes the body. GetPodCast reads an RSS
 * feed into a PodCast with its episodes. Each method here turns a failure into null or default
 * instead of throwing, so callers must check for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace EscolaSabatina.Android
{
    public partial class RestService
    {
        public TrimestreResult GetTrimestres()
        {
            return GetObject<TrimestreResult>(BaseUrl + "Json/ListTrimestre?token=YOUR_API_TOKEN");
        }

        public LicaoResult GetLicoes(string trimestre)
        {
            return GetObject<LicaoResult>(BaseUrl + "Json/ListLicao?token=YOUR_API_TOKEN&tipo=3&categoria=" + trimestre);
        }

        public LicaoDiaResult GetLicaoConteudo(string licao)
        {
            return GetObject<LicaoDiaResult>(BaseUrl + "Json/GetLicao?token=YOUR_API_TOKEN&tokenLicao=" + licao);
        }

        public List<Video> GetVideos()
        {
            var result = GetObject<VideoResult>(BaseUrl + "Json/ListVideo?token=YOUR_API_TOKEN");
            // Null both when the request or parsing failed and when the service answered with
            // result false.
            return result != null && result.result ? result.videos : null;
        }

        public List<Message> GetMessage(string guidLicao, int pagina)
        {
            var result = GetObject<ServiceResponse<List<Message>>>(BaseUrl + "Json/ListComentario?token=YOUR_API_TOKEN&guidLicao=" + guidLicao + "&pagina=" + pagina);
            return result != null && result.result ? result.data : null;
        }

        public T GetObject<T>(string url)
        {
            try
            {
                // Result blocks the calling thread until the body arrives; network, HTTP status
                // and JSON errors all land in the empty catch.
                return JsonConvert.DeserializeObject<T>(client.GetStringAsync(url).Result);
            }
            catch (Exception ex) { }
            return default(T);
        }

        public PodCast GetPodCast(string url)
        {
            try
            {
                // A document without a channel element throws here, and the method gives null.
                var channel = XDocument.Parse(client.GetStringAsync(url).Result).Root.Element("channel");
                var podCast = new PodCast()
                {
                    Title = (string)channel.Element("title"),
                    Description = (string)channel.Element("description"),
                    ImageUrl = (string)channel.Element("image")?.Element("url")
                };
                foreach (var item in channel.Elements("item"))
                {
                    DateTimeOffset date;
                    // If pubDate is missing or unreadable, date keeps its default, so
                    // PublicationDate is DateTime.MinValue; taking DateTime drops the offset,
                    // keeping the feed's clock time unconverted.
                    DateTimeOffset.TryParse((string)item.Element("pubDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                    podCast.Episodes.Add(new PodCastEpisode()
                    {
                        Title = (string)item.Element("title"),
                        FileUrl = (string)item.Element("enclosure")?.Attribute("url"),
                        PublicationDate = date.DateTime
                    });
                }
                return podCast;
            }
            catch (Exception ex) { }
            return null;
        }

        public Parametro SobreAppicativo()
        {
            try
            {
                return new ParametroDatabase(Context).GetItem("Sobre");
            }
            catch (Exception ex) { }
            return null;
        }
    }
}
