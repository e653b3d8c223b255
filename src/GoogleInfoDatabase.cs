/*
 * Saves GoogleInfo records as an upsert keyed on email, serialized through the inherited lock.
 */
using System.Linq;
using Android.Content;

namespace EscolaSabatina.Android
{
    public class GoogleInfoDatabase : GenericDatabase<GoogleInfo>
    {
        public GoogleInfoDatabase(Context context) : base(context)
        {
        }

        /// <summary>
        /// If a row with the same email exists, its id is copied onto the item and the row is
        /// updated, returning 1. Otherwise the result of Insert is returned.
        /// </summary>
        public int SaveItem(GoogleInfo item)
        {
            lock (locker)
            {
                if (database.Table<GoogleInfo>().Any(x => x.email == item.email))
                {
                    item.id = database.Table<GoogleInfo>().First(x => x.email == item.email).id;
                    database.Update(item);
                    return 1;
                }
                else
                {
                    return database.Insert(item);
                }
            }
        }
    }
}
