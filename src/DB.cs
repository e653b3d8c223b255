/*
 * Provides a single shared SQLite connection to a database file under the app's personal folder.
 * On the first call the file is created from the bundled raw resource if it does not exist, and
 * the connection is then cached for later calls.
 */
using System.IO;
using Android.App;
using SQLite;

namespace EscolaSabatina.Android {
	public class DB {
		DB() {
		}

		/// <summary>
		/// Created lazily by Instance on first access, through the private constructor, so callers
		/// all get the same DB object and therefore the same cached conn.
		/// </summary>
		static DB instance;
		public static DB Instance {
			get {
				return instance ?? (instance = new DB());
			}
		}

		public SQLiteConnection conn { get; set; }

		/// <summary>
		/// Only the first call with conn null touches the file system. An existing file is kept, so
		/// copying from the raw resource happens only when the file is missing.
		/// </summary>
		public SQLiteConnection GetConnection(string dbname) {
			if (conn == null)
			{
				var sqliteFilename = $"escolasabatina_adole.db3";
				string documentsPath = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal); 
				string libraryPath = Path.Combine(documentsPath, "escolasabatina_adole"); 

				if (!Directory.Exists(libraryPath))
				{
					Directory.CreateDirectory(libraryPath);
				}

				var path = Path.Combine(libraryPath, sqliteFilename);
				if (!File.Exists(path))
				{
					var s = Application.Context.Resources.OpenRawResource(Resource.Raw.escolasabatina_adole);
					FileStream writeStream = new FileStream(path, FileMode.Create, FileAccess.Write);
					ReadWriteStream(s, writeStream);
				}
				// The second argument tells sqlite-net to store DateTime values as ticks.
				conn = new SQLiteConnection(path, true);
			}
			return conn;
		}

		/// <summary>
		/// helper method to get the database out of /raw/ and into the user filesystem
		/// </summary>
		void ReadWriteStream(Stream readStream, Stream writeStream) {
			try {
				// Copies in 256-byte chunks until Read returns 0. A 600-byte resource is written
				// as 256, 256 and 88 bytes, and both streams are closed in finally whether or not
				// copying throws.
				int Length = 256;
				byte[] buffer = new byte[Length];
				int bytesRead = readStream.Read(buffer, 0, Length);
				// write the required bytes
				while (bytesRead > 0) {
					writeStream.Write(buffer, 0, bytesRead);
					bytesRead = readStream.Read(buffer, 0, Length);
				}
			} catch {
			} finally {
				readStream.Close();
				writeStream.Close();
			}

		}
	}
}
