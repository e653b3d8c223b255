/*
 * Reads and writes Video rows through the connection and lock from GenericDatabase. Each method
 * runs its query inside lock (locker).
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using System;

namespace EscolaSabatina.Android {
	public class VideoDatabase : GenericDatabase<Video> {
		public VideoDatabase(Context context)
			: base(context)
		{

		}

		public Video Get(string guid)	
		{
			lock (locker)
			{
				return database.Table<Video>().Where(x => x.Guid == guid).FirstOrDefault();
			}
		}

		public List<Video> GetLicao(string guid)
		{
			lock (locker)
			{
				return database.Table<Video>().Where(x => x.GuidLicao == guid).ToList();
			}
		}

		/// <summary>
		/// Returns the rows whose Guid is null.
		/// </summary>
		public List<Video> ListNull()
		{
			lock (locker)
			{
				return database.Table<Video>().Where(x => x.Guid == null).ToList();
			}
		}

		/// <summary>
		/// Treats Titulo as the identity of a video. If a row with the same title exists, its ID is
		/// copied onto item and Update overwrites that row; otherwise item is inserted as a new
		/// row.
		/// </summary>
		public int SaveItem(Video item)
		{
			lock (locker)
			{
				if (database.Table<Video>().Any(x => x.Titulo == item.Titulo))
				{
					item.ID = database.Table<Video>().First(x => x.Titulo == item.Titulo).ID;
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
		/// Uses the same title-based rule as SaveItem for each item. An item that throws is logged
		/// and skipped, so the rest of the list is still saved.
		/// </summary>
		public void SaveItens(List<Video> itens)
		{
			lock (locker)
			{
				foreach (var item in itens)
				{
					try
					{
						if (database.Table<Video>().Any(x => x.Titulo == item.Titulo))
						{
							item.ID = database.Table<Video>().First(x => x.Titulo == item.Titulo).ID;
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
	}
}
