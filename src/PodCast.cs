/*
 * A podcast feed's channel fields are stored in a SQLite table under an auto-incremented ID; the
 * episode list, each with file link and publication date, is ignored by SQLite and lives only in
 * memory.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace EscolaSabatina.Android
{
    public class PodCast
    {
        public PodCast() { }

        // Auto incremented ID field 
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ImageUrl { get; set; }

        [Ignore]
        public List<PodCastEpisode> Episodes { get; set; } = new List<PodCastEpisode>();
    }

    public class PodCastEpisode
    {
        public string Title { get; set; }

        public string FileUrl { get; set; }

        public DateTime PublicationDate { get; set; }
    }
}
