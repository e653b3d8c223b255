/*
 * SQLite row for a lesson, keyed by an auto-increment ID and also carrying a Guid string;
 * LicaoAdapter lists it by Title.
 */
using System;
using Android.Media;
using SQLite;

namespace EscolaSabatina.Android
{
    public class Licao
    {
        public Licao()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Guid { get; set; }
        public string GuidCategory { get; set; }
        public string Numero { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
    }
}
