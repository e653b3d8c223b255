/*
 * Stores and queries Licao rows through the inherited SQLite connection, matching rows by their
 * Guid string rather than by ID. The static locker belongs to GenericDatabase<Licao>, so every
 * subclass of that closed type, ParametroDatabase included, takes the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EscolaSabatina.Android
{
    public class LicaoDatabase : GenericDatabase<Licao>
    {
        public LicaoDatabase(global::Android.Content.Context context) : base(context) { }

        /// <summary>
        /// Recovers the lesson with the selected guid. If it is not found, returns null
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public Licao Get(string guid)
        {
            lock (locker)
            {
                return database.Table<Licao>().FirstOrDefault(x => x.Guid == guid);
            }
        }

        public Licao GetLast(string guid)
        {
            lock (locker)
            {
                // Keeps the rows whose GuidCategory equals the given value and returns the one
                // with the largest Numero, or null if that category has none.
                return database.Table<Licao>().Where(x => x.GuidCategory == guid).OrderByDescending(x => x.Numero).FirstOrDefault();
            }
        }
        public int SaveItem(Licao item)
        {
            lock (locker)
            {
                if (database.Table<Licao>().Any(x => x.Guid == item.Guid))
                {
                    // When the Guid already exists, the stored row's ID is copied onto item, so
                    // the key-based Update overwrites that row with every field of item instead of
                    // adding a duplicate.
                    item.ID = (from x in database.Table<Licao>() where x.Guid == item.Guid select x).First().ID;
                    database.Update(item);
                    return item.ID;
                }
                else
                {
                    database.Insert(item);
                    return item.ID;
                }
            }
        }

        public bool SaveItens(Licao[] itens)
        {
            var salvo = true;
            lock (locker)
            {
                foreach (var item in itens)
                {
                    // Each item has its own try block: a failure is logged and makes the result
                    // false, but the loop goes on, so the other items are still saved; an empty
                    // array returns true.
                    try
                    {
                        if (database.Table<Licao>().Any(x => x.Guid == item.Guid))
                        {
                            item.ID = (from x in database.Table<Licao>() where x.Guid == item.Guid select x).First().ID;
                            database.Update(item);
                        }
                        else
                        {
                            database.Insert(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Android.Util.Log.Error("ERROR {0}", ex.Message);
                        salvo = false;
                    }
                }
            }
            return salvo;
        }

        public List<Licao> GetTrimestre(string guid)
        {
            lock (locker)
            {
                return this.database.Table<Licao>().Where(x => x.GuidCategory == guid && x.Type == "3").ToList();
            }
        }

    }
}
