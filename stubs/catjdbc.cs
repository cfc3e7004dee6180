// Stand-in for the maker's catjdbc (com.quavanex.catjsystem), which can't be had: JDBC-like calls
// handed on to MySqlConnector, on a MariaDB server standing in for DB2 and Oracle with the dialect
// rules: sql_mode, DB2's CLOB(n) NOT LOGGED, vendor error codes, the Oracle LOB locator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using java.sql;
using MySqlConnector;

namespace com.quavanex.catjsystem.catjdbc
{
	public class Connection
	{
		private readonly MySqlConnection db;
		private readonly bool db2;

		// jdbc:db2://HOST:PORT/DB or jdbc:oracle:thin:@//HOST:PORT/DB
		public Connection(string url, string user, string password)
		{
			Match m = Regex.Match(url ?? "", @"^jdbc:(db2:|oracle:thin:@)//([^:/]+):(\d+)/(\w+)$");
			if (!m.Success)
				throw new SQLException("unknown url " + url, "08001", 0);
			db2 = m.Groups[1].Value == "db2:";
			db = new MySqlConnection(new MySqlConnectionStringBuilder { Server = m.Groups[2].Value, Port = uint.Parse(m.Groups[3].Value), Database = m.Groups[4].Value, UserID = user, Password = password }.ConnectionString);
			Run(() =>
			{
				db.Open();
				return Command("SET SESSION sql_mode = '" + (db2 ? "DB2" : "ORACLE") + ",STRICT_ALL_TABLES'", new List<object>()).ExecuteNonQuery();
			});
		}

		public Statement createStatement() => new Statement(this, null);

		public PreparedStatement prepareStatement(string sql) => new PreparedStatement(this, sql);

		public DatabaseMetaData getMetaData() => new DatabaseMetaData(this);

		internal MySqlCommand Command(string sql, List<object> args)
		{
			if (db2)
				sql = Regex.Replace(sql, @"CLOB\(\d+\)", "LONGTEXT").Replace(" NOT LOGGED", "");
			MySqlCommand command = new MySqlCommand(sql, db);
			foreach (object arg in args)
				command.Parameters.Add(new MySqlParameter { Value = arg });
			return command;
		}

		// MariaDB's errors as the dialect's SQLException: 1146 and 1054 become the vendor codes
		internal T Run<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (MySqlException e)
			{
				int code = e.Number == 1146 ? (db2 ? -204 : 942) : e.Number == 1054 ? (db2 ? -206 : 904) : e.Number;
				throw new SQLException(e.Message, e.SqlState, code);
			}
		}
	}

	public class DatabaseMetaData
	{
		private readonly Connection con;

		internal DatabaseMetaData(Connection con) => this.con = con;

		// a table or a view of the connection's database
		public bool tableExists(string name) => con.Run(() => Convert.ToInt64(con.Command(
			"select count(*) from information_schema.tables where table_schema = database() and lower(table_name) = lower(?)",
			new List<object> { name }).ExecuteScalar())) > 0;
	}

	public class Statement
	{
		internal readonly Connection con;
		internal readonly string sql;
		internal readonly List<object> args = new List<object>();

		internal Statement(Connection con, string sql)
		{
			this.con = con;
			this.sql = sql;
		}

		/// <summary>
		/// JDBC throws SQLException when executeUpdate(String) is called on a PreparedStatement.
		/// Here it runs the given SQL with any parameters already set.
		/// </summary>
		public int executeUpdate(string sql) => con.Run(() => con.Command(sql, args).ExecuteNonQuery());

		// the rows are read at once, so that another statement can run while the result is open
		public ResultSet executeQuery(string sql) => con.Run(() =>
		{
			using MySqlDataReader reader = con.Command(sql, args).ExecuteReader();
			return new ResultSet(con, sql, reader);
		});

		/// <summary>
		/// Does nothing, unlike JDBC, where close releases the statement's database and JDBC
		/// resources.
		/// </summary>
		public void close() { }
	}

	public class PreparedStatement : Statement
	{
		internal PreparedStatement(Connection con, string sql) : base(con, sql) { }

		public int executeUpdate() => executeUpdate(sql);

		public void setString(int index, string value) => set(index, value);

		public void setTimestamp(int index, Timestamp value) => set(index, Time(value));

		public void setDate(int index, java.sql.Date value) => set(index, Time(value).Date);

		public void setBinaryStream(int index, java.io.InputStream stream, int length)
		{
			sbyte[] data = new sbyte[length];
			stream.read(data);
			set(index, Array.ConvertAll(data, b => (byte)b));
		}

		private static DateTime Time(java.util.Date date) => DateTimeOffset.FromUnixTimeMilliseconds(date.getTime()).UtcDateTime;

		private void set(int index, object value)
		{
			while (args.Count < index)
				args.Add(null);
			args[index - 1] = value;
		}
	}

	public class ResultSet
	{
		private readonly Connection con;
		private readonly Match forUpdate;
		private readonly List<object[]> rows = new List<object[]>();
		private int row = -1;

		internal ResultSet(Connection con, string sql, MySqlDataReader reader)
		{
			this.con = con;
			forUpdate = Regex.Match(sql, @"^\s*select\s+(.+?)\s+from\s+(\S+)(.*?)\s+for\s+update\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			while (reader.Read())
			{
				object[] values = new object[reader.FieldCount];
				reader.GetValues(values);
				rows.Add(values);
			}
		}

		public bool next() => ++row < rows.Count;

		// text of a text, date or BLOB value; null for NULL
		public string getString(int index)
		{
			object value = rows[row][index - 1];
			if (value is DBNull)
				return null;
			if (value is DateTime time)
				return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			if (value is byte[] bytes)
				return Encoding.UTF8.GetString(bytes);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		// on a row selected "... for update", the Blob writes back to that row (Oracle LOB locator)
		public Blob getBlob(int index)
		{
			object value = rows[row][index - 1];
			if (value is DBNull)
				return null;
			Action<byte[]> writeBack = null;
			if (forUpdate.Success)
			{
				string column = forUpdate.Groups[1].Value.Split(',')[index - 1].Trim();
				string update = "update " + forUpdate.Groups[2].Value + " set " + column + " = ?" + forUpdate.Groups[3].Value;
				writeBack = data => con.Run(() => con.Command(update, new List<object> { data }).ExecuteNonQuery());
			}
			return new Blob((byte[])value, writeBack);
		}

		/// <summary>
		/// Does nothing, unlike JDBC, where close releases the result set's resources.
		/// </summary>
		public void close() { }
	}

	public class Blob
	{
		private readonly byte[] data;
		private readonly Action<byte[]> writeBack;

		internal Blob(byte[] data, Action<byte[]> writeBack)
		{
			this.data = data;
			this.writeBack = writeBack;
		}

		public long length() => data.Length;

		public sbyte[] getBytes(long pos, int length) => Array.ConvertAll(data.AsSpan((int)pos - 1, length).ToArray(), b => (sbyte)b);

		/// <summary>
		/// JDBC writes starting at pos. This stub ignores pos: the bytes are collected and, on
		/// close, written back as the column's whole new value.
		/// </summary>
		public java.io.OutputStream setBinaryStream(long pos) => new BlobStream(writeBack);

		private class BlobStream : java.io.OutputStream
		{
			private readonly Action<byte[]> writeBack;
			private readonly List<sbyte> written = new List<sbyte>();

			internal BlobStream(Action<byte[]> writeBack) => this.writeBack = writeBack;

			public override void write(sbyte[] b) => written.AddRange(b);

			public override void close() => writeBack(Array.ConvertAll(written.ToArray(), b => (byte)b));
		}
	}
}
