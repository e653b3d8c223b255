/*
 * Keeps named Parametro settings in a second table on the connection that GenericDatabase<Licao>
 * opens, reading, upserting by Name and deleting by ID under the same lock as LicaoDatabase.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace EscolaSabatina.Android
{
    public class ParametroDatabase : GenericDatabase<Licao>
    {
        public ParametroDatabase(global::Android.Content.Context context) : base(context)
        {
            // The base constructor only creates the Licao table, so the Parametro table is created
            // here before any method reads it.
            this.database.CreateTable<Parametro>();
        }

        public IEnumerable<Parametro> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<Parametro>() select i).ToList();
            }
        }

        public Parametro GetItem(string nome)
        {
            lock (locker)
            {
                return database.Table<Parametro>().FirstOrDefault(x => x.Name == nome);
            }
        }

        public int SaveItem(Parametro item)
        {
            lock (locker)
            {
                if (database.Table<Parametro>().Any(x => x.Name == item.Name))
                {
                    // For an existing Name only Value is copied onto the stored row, so its ID and
                    // other columns keep their saved values, and that stored ID is returned.
                    var update = database.Table<Parametro>().FirstOrDefault(x => x.Name == item.Name);

                    update.Value = item.Value;
                    database.Update(update);
                    return update.ID;
                }
                else
                {
                    database.Insert(item);
                    return item.ID;
                }
            }
        }

        public int DeleteItem(int id)
        {
            lock (locker)
            {
                return database.Delete<Parametro>(id);
            }
        }
    }
}
