/*
 * Looks up and upserts LicaoDia rows through the base class's database. Each call holds the
 * inherited locker, so the existence check and the write in SaveItens run as one step for callers
 * that share that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace EscolaSabatina.Android
{
    public class LicaoDiaDatabase : GenericDatabase<LicaoDia>
    {
        public LicaoDiaDatabase(Context context) : base(context)
        {
        }

        public List<LicaoDia> GetToLicao(string guid)
        {
            lock (locker)
            {
                try
                {
                    return database.Table<LicaoDia>().Where(x => x.GuidLicao == guid).ToList();
                }
                catch (Exception ex)
                {
                    // Any query failure gives null, not an empty list, so callers must test for
                    // null.
                    return null;
                }
            }
        }

        public void SaveItens(List<LicaoDia> itens)
        {
            lock (locker)
            {
                foreach (var item in itens)
                {
                    try
                    {
                        if (database.Table<LicaoDia>().Any(x => x.Guid == item.Guid))
                        {
                            item.ID = database.Table<LicaoDia>().First(x => x.Guid == item.Guid).ID;
                            database.Update(item);
                        }
                        else
                        {
                            database.Insert(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing item is only logged and the loop goes on, so the caller learns
                        // of no partial save.
                        Log.Error("DB_ERRO", ex.Message);
                    }
                }
            }
        }
    }
}
