using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EscolaSabatina.Android
{
    /// <summary>
    /// Generic Database class that could be changed to any type.
    /// </summary>
    public class GenericDatabase<T> where T : new()
    {
        public SQLiteConnection database;
        /// <summary>
        /// A static field in a generic class is separate for each T, so only instances of the same
        /// T share this lock.
        /// </summary>
        public static object locker = new object();

        /// <summary>
        /// Base constructor
        /// </summary>
        public GenericDatabase(global::Android.Content.Context context)
        {
            // If getting the connection or creating the table fails, database stays null. Every
            // later call then fails inside its try and returns its failure value.
            try
            {
                var dbPath = context.Resources.GetString(Resource.String.db_path);
                SQLite_Android db = new SQLite_Android();
                database = db.GetConnection(dbPath);
                // Runs on every construction. sqlite-net creates the table only when it does not
                // exist, so stored rows are kept.
                database.CreateTable<T>();
            }
            catch (Exception ex)
            {
            }
            
        }
        
        /// <summary>
        /// Returns a list of items in the database
        /// </summary>
        /// <returns></returns>
        public virtual List<T> List()
        {
            lock (locker)
            {
                try
                {
                    return (from i in database.Table<T>() select i).ToList();
                }
                catch (Exception e)
                {
                    // null, not an empty list, marks a failure; an empty table gives an empty
                    // list.
                    return null;
                }
            }
        }

        /// <summary>
        /// Insert the new item in the database. Returns 0 on failure.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual int Insert(T item)
        {
            lock (locker)
            {
                try
                {
                    // sqlite-net returns the number of rows added, so 0 here also means nothing
                    // was inserted.
                    return database.Insert(item);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Updates the selected item in the database. Returns 0 on failure.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual int Update(T item)
        {
            lock (locker)
            {
                try
                {
                    return database.Update(item);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Delete the selected item in the database. Returns 0 on failure.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual int Delete(int id)
        {
            lock (locker)
            {
                try
                {
                    // id is matched against the primary key column of T.
                    return database.Delete<T>(id);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Delete all the items in the database. Returns null on failure.
        /// </summary>
        /// <returns></returns>
        public virtual Object DeleteAll()
        {
            lock (locker)
            {
                try
                {
                    // The deleted row count comes back boxed as an object, so callers must tell it
                    // apart from null on failure.
                    return database.DeleteAll<T>();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }
    }
}
