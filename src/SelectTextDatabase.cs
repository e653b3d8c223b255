/*
 * Stores text selections, identified by their Texto content and grouped by GuidLicaoDia. It can
 * list them, upsert them, check whether a text is selected and delete one. Each call is serialized
 * through the inherited lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace EscolaSabatina.Android
{
    public class SelectTextDatabase : GenericDatabase<SelectText>
    {
        public SelectTextDatabase(Context context) : base(context)
        {
        }

        /// <summary>
        /// Uses a parameterized raw query, so the guid is bound as a value rather than spliced into
        /// the SQL.
        /// </summary>
        public IEnumerable<SelectText> GetToLicaoDia(string guid)
        {
            lock (locker)
            {
                return database.Query<SelectText>("SELECT * FROM [SelectText] WHERE [GuidLicaoDia] = ?", guid);
            }
        }

        /// <summary>
        /// Upsert keyed on the exact Texto string. It has no try block, so database exceptions
        /// reach the caller.
        /// </summary>
        public int SaveItem(SelectText item)
        {
            lock (locker)
            {
                if (database.Table<SelectText>().Any(x => x.Texto == item.Texto))
                {
                    item.ID = database.Table<SelectText>().First(x => x.Texto == item.Texto).ID;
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

        /// <summary>
        /// Returns false both when the text is not stored and when the query throws.
        /// </summary>
        public bool IsSelect(string texto)
        {
            lock (locker)
            {
                try
                {
                    return database.Table<SelectText>().Where(x => x.Texto == texto).Any();
                }
                catch (Exception e)
                {
                    return false; 
                }
            }
        }

        /// <summary>
        /// Deletes only the first row matching the text, by its primary key. Returns Delete's
        /// result, or 0 when nothing matched.
        /// </summary>
        public int Delete(string texto)
        {
            lock (locker)
            {
                var sel = database.Table<SelectText>().FirstOrDefault(x => x.Texto == texto);
                return (sel != null ? database.Delete<SelectText>(sel.ID) : 0);
            }
        }
    }
}
