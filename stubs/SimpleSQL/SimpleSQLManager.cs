// Stand-in for the SimpleSQL Unity plug-in: a plain class handing each call on to sqlite-net-pcl's SQLiteConnection.
global using PrimaryKeyAttribute = SQLite.PrimaryKeyAttribute;

using System.Collections.Generic;
using SQLite;

namespace SimpleSQL
{
	public class SimpleSQLManager
	{
		private SQLiteConnection connection;

		public SimpleSQLManager(string databasePath)
		{
			connection = new SQLiteConnection(databasePath);
		}

		public void CreateTable<T>()
		{
			connection.CreateTable<T>();
		}

		public int Insert(object row)
		{
			return connection.Insert(row);
		}

		public int InsertOrReplace(object row)
		{
			return connection.InsertOrReplace(row);
		}

		// Updates the row with the same primary key.
		public int UpdateTable(object row)
		{
			return connection.Update(row);
		}

		// Deletes the row with the same primary key as the given row.
		public int Delete<T>(T row)
		{
			return connection.Delete(row);
		}

		public List<T> Query<T>(string sql, params object[] args) where T : new()
		{
			return connection.Query<T>(sql, args);
		}

		public int Execute(string sql, params object[] args)
		{
			return connection.Execute(sql, args);
		}
	}
}
