/*
 * Shapes for the server's JSON responses that Json.NET deserializes into. Each one has a bool
 * result flag, which the RestService methods check before they store any data. The property names
 * are lowercase to match the keys in the JSON.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EscolaSabatina.Android
{
    /// <summary>
    /// Keeps data as a raw JObject instead of a typed value.
    /// </summary>
    public class GenericResult
    {
        public bool result { get; set; }
        public JObject data { get; set; }
    }

    /// <summary>
    /// The generic response that GetAsync&lt;T&gt; returns, with data of the same type as the
    /// object that was sent.
    /// </summary>
    public class ServiceResponse<T>
    {
        public bool result { get; set; }
        public T data { get; set; }
    }

    /// <summary>
    /// Deserialized by LicaoConteudoAsync, which saves both lists.
    /// </summary>
    public class LicaoDiaResult
    {
        public bool result { get; set; }
        public List<LicaoDia> licaoDia { get; set; }
        public List<Pergunta> perguntas { get; set; }
    }

    /// <summary>
    /// Holds a single day lesson with its questions as an array.
    /// </summary>
    public class LicaoHojeResult
    {
        public bool result { get; set; }
        public LicaoDia licaoDia { get; set; }
        public Pergunta[] perguntas { get; set; }
    }

    public class LicaoResult
    {
        public bool result { get; set; }
        public Licao[] data { get; set; }
    }

    /// <summary>
    /// Deserialized by GetLastAsync, which stores each of its four parts.
    /// </summary>
    public class LicaoSemanaResult
    {
        public bool result { get; set; }
        public Trimestre trimestre { get; set; }
        public Licao licao { get; set; }
        public List<LicaoDia> licaoDia { get; set; }
        public List<Pergunta> perguntas { get; set; }
    }
}
