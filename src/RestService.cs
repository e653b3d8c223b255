/*
 * Wraps HTTP access to the app's JSON server. The constructor takes the base URL from the "url"
 * entry in ParametroDatabase, or uses a default, and sets up a single HttpClient. Each fetch
 * method calls one endpoint, deserializes a result type, and writes the data into local databases
 * only when the result flag is true. The async void methods cannot be awaited and ignore every
 * error, so callers cannot tell when or whether the data arrived. GetAsync<T> turns any object's
 * properties into a query string and returns a ServiceResponse<T>, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using Android.Util;
using Android.Content;
using Android.Preferences;
using Android.Graphics;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading;
using System.Runtime.CompilerServices;

namespace EscolaSabatina.Android
{
    public partial class RestService
    {
        /// <summary>
        /// Identifies the app to the passport endpoint in urlPassport.
        /// </summary>
        public static string appID { get { return "escolasabatina_adole"; } }
        public string urlPassport { get { return "http://portal.example/passport/passport.php?app=" + appID; } }
        public string BaseUrl { get; set; }
        public Context Context { get; set; }
        public HttpClient client { get; set; }

        public RestService(Context context)
        {
            try
            {
                this.Context = context;
                // PassportAsync saves every key of the passport response as a Parametro, so a
                // "url" key there becomes the BaseUrl of instances created later.
                var dataServer = new ParametroDatabase(context).GetItem("url");
                BaseUrl = dataServer != null ? dataServer.Value : "http://portal.example/EscolaSabatina/";
                client = new HttpClient();
                // Requests time out after 20 seconds, and response bodies are capped at 25,600,000
                // bytes.
                client.Timeout = new TimeSpan(0, 0, 20);
                client.MaxResponseContentBufferSize = 25600000;
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Goes through GetAsync, so every Message property is sent in the query string of a GET
        /// request.
        /// </summary>
        public Task<ServiceResponse<Message>> AddMesage(Message message)
        {
            string URL = BaseUrl + "Json/AddComentario/";
            return this.GetAsync(URL, message);
        }

        public bool RemoveMessagem(string messagem)
        {
            // The message guid is appended to the query string as it is.
            string URL = BaseUrl + "Json/RemoveMessagem?token=YOUR_API_TOKEN&messagem=" + messagem;
            return this.GetObject<bool>(URL);
        }

        public async void PassportAsync()
        {
            try
            {
                var response = await client.GetAsync(new Uri(urlPassport));
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content.ReadAsStringAsync();
                    // Every top-level key is stored with its value as text; nested objects or
                    // arrays are stored as their JSON text through ToString.
                    var d = JObject.Parse(await content);
                    if (d != null)
                    {
                        foreach (var v in d)
                        {
                            new ParametroDatabase(Context).SaveItem(new Parametro() { Name = v.Key, Value = v.Value.ToString() });
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Builds "name=value" pairs for all runtime properties of T, in reflection order, with
        /// each value URL-encoded; for example, Text "oi tudo" becomes Text=oi+tudo. A null value
        /// gives "name=". The method returns null on a non-success status or any exception.
        /// </summary>
        public async Task<ServiceResponse<T>> GetAsync<T>(string address, T obj)
        {
            ServiceResponse<T> result = null;
            try
            {
                List<string> x = new List<string>();
                foreach (PropertyInfo p in typeof(T).GetRuntimeProperties())
                {
                    // The check compares type names, so a nullable DateTime does not match and
                    // goes to the general ToString branch.
                    if (p.PropertyType.Name == typeof(DateTime).Name)
                    {
                        DateTime dt = (DateTime)p.GetValue(obj);
                        // Only the date part is sent, for example 2024-03-05 for any time on that
                        // day.
                        x.Add(p.Name + "=" + WebUtility.UrlEncode(dt.ToString("yyyy-MM-dd")));
                    }
                    else
                        x.Add(p.Name + "=" + WebUtility.UrlEncode(p.GetValue(obj)?.ToString()));
                }
                string q = address + "?" + string.Join("&", x);
                var response = await client.GetAsync(new Uri(q));
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<ServiceResponse<T>>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex) {}
            return result;
        }

        public async void TrimestreAsync()
        {
            try
            {
                // A null BaseUrl skips the request without any signal to the caller; the other
                // fetch methods below do the same.
                if (BaseUrl != null)
                {
                    Uri uri = new Uri(BaseUrl + @"Json/ListTrimestre?token=YOUR_API_TOKEN");
                    var response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        TrimestreResult result = JsonConvert.DeserializeObject<TrimestreResult>(await response.Content.ReadAsStringAsync());
                        if (result != null && result.result)
                        {
                            new TrimestreDatabase(Context).SaveItens(result.data);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        public async void LicaoAsync(string trimestre)
        {
            try
            {
                if (BaseUrl != null)
                {
                    // The trimestre argument is sent as the categoria parameter, with tipo fixed
                    // at 3.
                    Uri uri = new Uri(BaseUrl + @"Json/ListLicao?token=YOUR_API_TOKEN&tipo=3&categoria=" + trimestre);
                    var response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        LicaoResult result = JsonConvert.DeserializeObject<LicaoResult>(await response.Content.ReadAsStringAsync());
                        if (result != null && result.result)
                        {
                            new LicaoDatabase(Context).SaveItens(result.data);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        public async void LicaoConteudoAsync(string licao)
        {
            try
            {
                if (BaseUrl != null)
                {
                    Uri uri = new Uri(BaseUrl + @"Json/GetLicao?token=YOUR_API_TOKEN&tokenLicao=" + licao);
                    var response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        LicaoDiaResult result = JsonConvert.DeserializeObject<LicaoDiaResult>(await response.Content.ReadAsStringAsync());
                        if (result != null && result.result)
                        {
                            // Day lessons and questions are saved only together, when the result
                            // flag is true.
                            new LicaoDiaDatabase(Context).SaveItens(result.licaoDia);
                            new PerguntaDatabase(Context).SaveItens(result.perguntas);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Fetches the latest week for tipo 3 and stores its quarter, lesson, day lessons and
        /// questions in four local databases.
        /// </summary>
        public async void GetLastAsync()
        {
            LicaoSemanaResult result = null;
            try
            {
                if (BaseUrl != null)
                {
                    Uri uri = new Uri(BaseUrl + @"Json/GetLast?token=YOUR_API_TOKEN&tipo=3");
                    var response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        result = JsonConvert.DeserializeObject<LicaoSemanaResult>(await response.Content.ReadAsStringAsync());
                        if (result != null && result.result)
                        {
                            new TrimestreDatabase(Context).SaveItem(result.trimestre);
                            new LicaoDatabase(Context).SaveItem(result.licao);
                            new LicaoDiaDatabase(Context).SaveItens(result.licaoDia);
                            new PerguntaDatabase(Context).SaveItens(result.perguntas);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }
    }
}
