/*
 * SQLite row for a dated day entry with title, content and audio strings, keyed by an
 * auto-increment ID; LicaoDiaAdapter lists it by Titulo.
 */
using System;
using Android.Net;
using SQLite;

namespace EscolaSabatina.Android
{
    public class LicaoDia
    {
        public LicaoDia()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Guid { get; set; }

        public string GuidLicao { get; set; }

        public DateTime Data { get; set; }

        public string Titulo { get; set; }
        public string Content { get; set; }

        public string Audio { get; set; }
    }
}
