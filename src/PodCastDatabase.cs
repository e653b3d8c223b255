/*
 * Saves podcast entries as an upsert keyed on Title, under the inherited lock. Exceptions are
 * discarded and reported only as a return value of 0.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EscolaSabatina.Android
{
    public class PodCastDatabase : GenericDatabase<PodCast>
    {
        public PodCastDatabase(Context context) : base(context)
        {
        }

        /// <summary>
        /// For an existing Title, the stored ID is copied onto the item before Update so the same
        /// row is replaced. Either branch returns the ID the item holds after the write.
        /// </summary>
        public int SaveItem(PodCast item)
        {
            lock (locker)
            {
                try
                {
                    if (database.Table<PodCast>().Any(x => x.Title == item.Title))
                    {
                        item.ID = database.Table<PodCast>().First(x => x.Title == item.Title).ID;
                        database.Update(item);
                        return item.ID;
                    }
                    else
                    {
                        database.Insert(item);
                        return item.ID;
                    }
                }
                catch (Exception e)
                {
                }

                return 0;
            }
        }
    }
}
