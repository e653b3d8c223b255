/*
 * Describes a SQLite table row holding Title, Ano, Numero and Guid as strings, keyed by an
 * auto-incremented integer ID.
 */
using System;
using SQLite;

namespace EscolaSabatina.Android
{
    public class Trimestre
    {
        public Trimestre() { }

        // Auto incremented ID field 
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Ano { get; set; }

        public string Numero { get; set; }

        public string Guid { get; set; }
    }
}
