/*
 * Describes a SQLite table row holding a Texto string linked by GuidLicaoDia, keyed by an
 * auto-incremented ID.
 */
using SQLite;

namespace EscolaSabatina.Android
{
    public class SelectText
    {
        public SelectText() { }

        // Auto incremented ID field 
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        // Relationship
        public string GuidLicaoDia { get; set; }

        public string Texto { get; set; }
    }
}
