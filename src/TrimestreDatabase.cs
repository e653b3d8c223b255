/*
 * Stores quarters (Trimestre) and looks them up by Guid, by year and number, or as the latest of
 * the current year. Writes are upserts keyed on Title. Every query runs under the inherited locker
 * lock. Lookups return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace EscolaSabatina.Android
{
    public class TrimestreDatabase : GenericDatabase<Trimestre>
    {
        public TrimestreDatabase(Context context) : base(context)
        {
        }

        /// <summary>
        /// Sorts only by Ano, descending. Quarters within the same year come back in whatever order
        /// SQLite yields.
        /// </summary>
        public override List<Trimestre> List()
        {
            lock (locker)
            {
                return database.Query<Trimestre>(@"SELECT * 
                        FROM [Trimestre] 
                        ORDER BY [Ano] DESC");
            }
        }

        public Trimestre Get(string guid)
        {
            lock (locker)
            {
                return database.Table<Trimestre>().FirstOrDefault(x => x.Guid == guid);
            }
        }

        /// <summary>
        /// Upsert keyed on Title. In the insert branch, any ID the object already carried is
        /// cleared to 0 before Insert. Exceptions are not caught.
        /// </summary>
        public int SaveItem(Trimestre item)
        {
            lock (locker)
            {
                if (database.Table<Trimestre>().Any(x => x.Title == item.Title))
                {
                    item.ID = database.Table<Trimestre>().First(x => x.Title == item.Title).ID;
                    database.Update(item);
                    return item.ID;
                }
                else
                {
                    item.ID = 0;
                    database.Insert(item);
                    return item.ID;
                }
            }
        }

        /// <summary>
        /// Same Title-keyed upsert per item, but without resetting ID before insert. Errors are
        /// logged and the item is skipped.
        /// </summary>
        public void SaveItens(List<Trimestre> itens)
        {
            lock (locker)
            {
                foreach (var item in itens)
                {
                    try
                    {
                        if (database.Table<Trimestre>().Any(x => x.Title == item.Title))
                        {
                            item.ID = database.Table<Trimestre>().First(x => x.Title == item.Title).ID;
                            database.Update(item);
                        }
                        else
                        {
                            database.Insert(item);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("DB_ERROR {0}", e.Message);
                    }
                }
            }
        }
        
        /// <summary>
        /// Ano is compared with today's year, formatted as a four-digit string. The quarter with
        /// the highest Numero in that year is returned, or null if the current year has none
        /// stored.
        /// </summary>
        public Trimestre GetLast()
        {
            lock (locker)
            {
                var list = database.Query<Trimestre>(@"SELECT * 
                        FROM [Trimestre] 
                        WHERE [Ano] = ?
                        ORDER BY [Numero] DESC", DateTime.Today.ToString("yyyy"));

                return (list != null ? list.FirstOrDefault() : null);
            }
        }

		/// <summary>
		/// The query binds ano to the first placeholder and t to the second, the reverse of the
		/// parameter order. Returns the first match or null.
		/// </summary>
		public Trimestre GetTrimestre(string t, string ano)
        {
            lock (locker)
            {
                var list = database.Query<Trimestre>(@"SELECT * 
                        FROM [Trimestre] 
                        WHERE [Ano] = ?
                        AND [Numero] = ?
                        ORDER BY [Numero] DESC", ano, t);

                return (list != null ? list.FirstOrDefault() : null);
            }
        }
    }
}
