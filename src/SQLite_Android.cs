/*
 * Gives connections by passing the request on to the shared DB singleton.
 */
using SQLite;

namespace EscolaSabatina.Android {
	public class SQLite_Android {
		public SQLite.SQLiteConnection GetConnection(string dbname) {
			return DB.Instance.GetConnection(dbname);
		}
	}
}
