/*
 * Describes a SQLite row for a video: Titulo, Url, the server's Guid, and GuidLicao linking it to
 * another record, keyed by an auto-incremented ID.
 */
using System;
using System.Linq;
using SQLite;

namespace EscolaSabatina.Android
{
    public class Video
    {
        public Video() { }

        // Auto incremented ID field 
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Titulo { get; set; }

        public string Url { get; set; }

        // Guid from server 
        public string Guid { get; set; }

        // Relationship
        public string GuidLicao { get; set; }
    }
}
