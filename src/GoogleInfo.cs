/*
 * Holds a Google profile (email, names, link, picture, gender) and a token as a SQLite row keyed
 * by an auto-increment id.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Converters;
using SQLite;

namespace EscolaSabatina.Android
{
    public class GoogleInfo
    {
        /// <summary>
        /// SQLite assigns the id on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string email { get; set; }
        public bool verified_email { get; set; }
        public string name { get; set; }
        public string given_name { get; set; }
        public string family_name { get; set; }
        public string link { get; set; }
        public string picture { get; set; }
        public string gender { get; set; }
        public string token { get; set; }
    }
}
