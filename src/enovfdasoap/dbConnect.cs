/*
 * Stores documents, workspaces and the links between them in a relational database. Logical table,
 * column and operator names are turned into SQL text through three lookup tables, which the static
 * constructor fills once and all instances share. genericGet, genericAdd, genericUpdate and
 * genericDelete build Select, Insert, Update and Delete statements: values in where clauses are
 * inlined as quoted, escaped literals, while values being written are bound as parameters by
 * setValues. The inherited connection is opened lazily on first use from the url, user and
 * password settings. When an insert fails because a table or column is missing, genericAdd creates
 * the tables, applies column migrations and builds the views once per instance, then retries. Byte
 * arrays are stored as Base64 text and come back decoded for the DBLOB and ACL columns.
 */
using com.quavanex.catjsystem.catjsymonitor;
using com.quavanex.catjsystem.catjsysso;
using com.quavanex.enovfederationaccess.enovfedeutils;
using java.io;
using java.sql;
using java.util;
using Connection = com.quavanex.catjsystem.catjdbc.Connection;
using PreparedStatement = com.quavanex.catjsystem.catjdbc.PreparedStatement;
using ResultSet = com.quavanex.catjsystem.catjdbc.ResultSet;
using Statement = com.quavanex.catjsystem.catjdbc.Statement;

namespace com.quavanex.enovfederationaccess.enovfdasoap
{
	public partial class dbConnect : GenericConnect, IFavoritesPersistency
	{
		/// <summary>
		/// Maps a logical column or operator name to the text written into SQL; getArgs returns
		/// null for any name not in it.
		/// </summary>
		private static java.util.Hashtable Equivalence = null;

		/// <summary>
		/// Maps a logical table name to the name that getArgsTable writes after ODTPREFIX.
		/// </summary>
		private static java.util.Hashtable EquivalenceTable = null;

		/// <summary>
		/// Maps a database column name back to the key used in the rows genericGet returns.
		/// </summary>
		private static java.util.Hashtable EquivalenceRetour = null;

		/// <summary>
		/// Set once genericAdd has taken its create-and-retry path, so a second missing-table or
		/// missing-column error on this instance is thrown instead of running table creation again.
		/// </summary>
		private bool inittable;

		/// <summary>
		/// Prepended to every table and view name in generated SQL and in the tableExists checks.
		/// </summary>
		private static string ODTPREFIX;

		private static CATIMonitor _trace = CATMonitor.getMonitor(typeof(dbConnect));

		public dbConnect()
		{
			// A new instance starts with table creation not yet tried.
			inittable = false;
		}

		/// <summary>
		/// Runs once before the type is first used, so the shared maps are filled before any
		/// instance builds SQL.
		/// </summary>
		static dbConnect()
		{
			fillEquivalence(Equivalence = new Hashtable(), EquivalenceTable = new Hashtable(), EquivalenceRetour = new Hashtable());
		}

		/// <summary>
		/// Opens con from the url, user and password settings; on an SQLException it only traces
		/// the error and returns false, leaving con as it was.
		/// </summary>
		public virtual bool connection()
		{
			try
			{
				this.con = new Connection(_settings.getValue("url"), _settings.getValue("user"), _settings.getValue("password"));
				return true;
			}
			catch (SQLException t)
			{
				_trace.traceText(new System.Text.StringBuilder().Append("erreur ds connection=").Append(t).ToString());
				return false;
			}
		}

		/// <summary>
		/// Runs one statement that returns no result set, such as DDL or a Delete, connecting first
		/// when con is null. The statement is closed in every case, and an SQLException from
		/// running or closing it is traced or printed and then rethrown to the caller.
		/// </summary>
		private void ExecRequest(
		  string sqlrequest)
		{
			if (_trace.isTracing(0))
				_trace.traceText(new System.Text.StringBuilder().Append("Called ExecRequest(").Append(sqlrequest).Append(")").ToString());
			Statement statement = null;
			if (this.con == null)
			{
				_trace.traceText("con is null");
				if (!this.connection())
					_trace.traceText("con is null");
				else
					_trace.traceText("connection has been initialized");
			}
			try
			{
				statement = this.con.createStatement();
				statement.executeUpdate(sqlrequest);
				return;
			}
			catch (SQLException t)
			{
				_trace.traceText(new System.Text.StringBuilder().Append("erreur ds ExecRequest=").Append(t).ToString());
				throw;
			}
			finally
			{
				try
				{
					if (statement != null)
						statement.close();
				}
				catch (SQLException t)
				{
					t.printStackTrace();
					throw;
				}
			}
		}

		/// <summary>
		/// Builds the Select text column by column: each output column but the last is followed by
		/// a comma, the last by a space, and each is qualified by tableInstName when given. For
		/// output {"DID","DNAME"}, no alias and one condition DID = x, the result is "Select DID,
		/// DNAME from &lt;prefix&gt;DOCUMENT where DID = 'x'".
		/// </summary>
		private System.Text.StringBuilder prepareGenericGet(
		  string table,
		  string tableInstName,
		  ENOVCondition[] tabCondition,
		  string[] output)
		{
			if (_trace.isTracing(0))
				_trace.traceText(new System.Text.StringBuilder().Append("Called genericGet(").Append(table).Append(",")
					.Append(tabCondition).
					Append(",").
					Append(output).Append(")")
					.ToString());
			System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder("Select");
			// An alias is used only when non-null and non-empty; it is then written before each
			// column and after the table name.
			bool flag = tableInstName != null && tableInstName.Length > 0;
			for (int i = 0; i < output.Length; i++)
			{
				if (output.Length > (i + 1))
				{
					stringbuilder.Append(' ');
					if (flag)
					{
						stringbuilder.Append(tableInstName);
						stringbuilder.Append('.');
					}
					// On WSCHILDF the logical WSCHILDID column is selected as WCID, the name that
					// view gives the child id; this comparison ignores case, but the where-clause
					// renames below compare exactly.
					if (table.Equals("WSCHILDF") && string.Equals(getArgs(output[i]), "WSCHILDID", System.StringComparison.OrdinalIgnoreCase))
						stringbuilder.Append("WCID,");
					else
					{
						stringbuilder.Append(getArgs(
							output[i]));
						stringbuilder.Append(',');
					}
				}
				// Only the last column reaches the code below, which ends the list with a space
				// instead of a comma.
				if (output.Length != i + 1)
					continue;
				stringbuilder.Append(' ');
				if (flag)
				{
					stringbuilder.Append(tableInstName);
					stringbuilder.Append('.');
				}
				if (table.Equals("WSCHILDF") && string.Equals(getArgs(output[i]), "WSCHILDID", System.StringComparison.OrdinalIgnoreCase))
					stringbuilder.Append("WCID ");
				else
				{
					stringbuilder.Append(getArgs(output[i]));
					stringbuilder.Append(' ');
				}
			}

			stringbuilder.Append("from ");
			stringbuilder.Append(getArgsTable(table));
			if (flag)
			{
				stringbuilder.Append(' ');
				stringbuilder.Append(tableInstName);
			}
			// With no conditions no where clause is written and the query returns every row of the
			// table.
			if (tabCondition.Length > 0)
			{
				stringbuilder.Append(" where ");
				for (int j = 0; j < tabCondition.Length; j++)
				{
					string condition = getArgs(tabCondition[j].getCondition());
					// Each condition but the last ends with "  and "; the last closes its quoted
					// value and nothing follows it.
					if (tabCondition.Length > (j + 1))
					{
						string column = getArgs(tabCondition[j].getName());
						if (flag)
						{
							stringbuilder.Append(tableInstName);
							stringbuilder.Append('.');
						}
						// WSCHILDF exposes the father and child ids as WFID and WCID, so those
						// logical names are swapped here and again for the last condition below.
						if (table.Equals("WSCHILDF") && column.Equals("WSFATHERID"))
							stringbuilder.Append("WFID ");
						else if (table.Equals("WSCHILDF") && column.Equals("WSCHILDID"))
							stringbuilder.Append("WCID ");
						else
						{
							stringbuilder.Append(column);
							stringbuilder.Append(' ');
						}
						stringbuilder.Append(condition);
						stringbuilder.Append(" '");
						// Values are inlined as literals rather than bound, so single quotes are
						// doubled by EscapeSqlLiteral.
						stringbuilder.Append(EscapeSqlLiteral(tabCondition[j].getValue())
							);
						stringbuilder.Append("'  and ");
					}
					if (tabCondition.Length != j + 1)
						continue;
					if (flag)
					{
						stringbuilder.Append(tableInstName);
						stringbuilder.Append('.');
					}
					string lastColumn = getArgs(tabCondition[j].getName());
					if (table.Equals("WSCHILDF") && lastColumn.Equals("WSFATHERID"))
						stringbuilder.Append("WFID ");
					else if (table.Equals("WSCHILDF") && lastColumn.Equals("WSCHILDID"))
						stringbuilder.Append("WCID ");
					else
					{
						stringbuilder.Append(lastColumn);
						stringbuilder.Append(' ');
					}
					stringbuilder.Append(condition);
					stringbuilder.Append(" '");
					stringbuilder.Append(EscapeSqlLiteral(tabCondition[j].getValue())
						);
					stringbuilder.Append("'");
				}

			}
			return stringbuilder;
		}

		/// <summary>
		/// Doubles each single quote so the value stays one literal: it's becomes it''s. A null
		/// value returns null, which StringBuilder.Append adds as nothing, so the literal becomes
		/// ''.
		/// </summary>
		private static string EscapeSqlLiteral(object value)
		{
			return value == null ? null : value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// Runs the Select built without an alias and returns one Hashtable per row. Column i+1 of
		/// the result set is read for output[i], so the values line up with the order of the output
		/// array.
		/// </summary>
		public virtual ENOVContainer genericGet(
		  string table,
		  ENOVCondition[] tabCondition,
		  string[] output)
		{
			ENOVContainer enovcontainer = new ENOVContainer();
			Statement statement = null;
			try
			{
				statement = this.getConnection().createStatement();
				ResultSet resultset = statement.executeQuery(prepareGenericGet(table, null, tabCondition, output).ToString());
				while (resultset.next())
				{
					Hashtable hashtable = new Hashtable();
					for (int i = 0; i < output.Length; i++)
					{
						// The key is the logical name mapped out and back again, so on WSCHILDF a
						// WSCHILDID request comes back under WSCHILDID even though WCID was
						// selected.
						string key = getArgsRetour(getArgs(output[i]));
						string value = resultset.getString(i + 1);
						// Null columns are left out of the row rather than stored, so callers see
						// a missing key; java.util.Hashtable rejects null values.
						if (value == null)
							continue;
						// DBLOB and ACL are written as Base64 text by setValues, so they are
						// decoded back to bytes here.
						if (key.Equals("DBLOB") || key.Equals("ACL"))
							hashtable.put(key, CATBase64Utils.decode(value));
						else
							hashtable.put(key, value);
					}
					enovcontainer.add(hashtable);
				}
				resultset.close();
			}
			finally
			{
				// Closing in finally also covers an exception from the query or the row loop.
				if (statement != null)
					statement.close();
			}
			return enovcontainer;
		}

		/// <summary>
		/// Inserts one row whose columns are the keys of input. The column list here and the
		/// parameter binding in setValues both walk input.keys(), so the placeholders line up only
		/// while both walks give the same key order. For keys A and B the text is "Insert into
		/// &lt;prefix&gt;T ( A, B) values ( ?, ?)".
		/// </summary>
		public virtual void genericAdd(
		  string table,
		  Hashtable input)
		{
			if (_trace.isTracing(0))
				_trace.traceText(new System.Text.StringBuilder().Append("Called genericAdd(").Append(table).Append(",")
					.Append(input).
					Append(")")
					.ToString());
			PreparedStatement preparedstatement = null;
			// Holds the error to rethrow once the statement has been closed.
			SQLException t = null;
			System.Text.StringBuilder stringbuilder;
			string s;
			Enumeration enumeration;
			int i;
			int j;
			try
			{
				stringbuilder = new System.Text.StringBuilder("Insert into ");
				stringbuilder.Append(getArgsTable(table));
				stringbuilder.Append(" (");
				enumeration = input.keys();
				for (i = 0; i < input.size(); i++)
				{
					s = (string) (enumeration.nextElement());
					stringbuilder.Append(' ');
					stringbuilder.Append(getArgs((s)));
					if (input.size() > i + 1)
						stringbuilder.Append(",");
					if (input.size() == i + 1)
						stringbuilder.Append(")");
				}

				stringbuilder.Append(" values (");
				for (j = 0; j < input.size(); j++)
				{
					if (input.size() > j + 1)
						stringbuilder.Append(" ?,");
					if (input.size() == j + 1)
						stringbuilder.Append(" ?)");
				}

				// Connects lazily, as ExecRequest does.
				if (this.con == null)
				{
					_trace.traceText("con is null");
					if (!this.connection())
						_trace.traceText("con is null");
					else
						_trace.traceText("connection has been initialized");
				}
				preparedstatement = this.con.prepareStatement(stringbuilder.ToString());
				this.setValues(preparedstatement, input);
				preparedstatement.executeUpdate();
				return;
			}
			catch (SQLException sqle)
			{
				// SQLSTATE 42S02 with code -204 marks a missing table and 42S22 with -206 a
				// missing column; either one, on the first attempt only, creates the tables and
				// views and retries the insert.
				if ((string.Equals(sqle.getSQLState(), "42S02", System.StringComparison.OrdinalIgnoreCase)
					&& sqle.getErrorCode() == -204
					|| string.Equals(sqle.getSQLState(), "42S22", System.StringComparison.OrdinalIgnoreCase)
					&& sqle.getErrorCode() == -206)
					&& !inittable)
				{
					// An exception from createTableWS or createViewWS is not caught here and
					// leaves inittable false.
					createTableWS();
					createViewWS();
					// Set before the retry so that a repeat failure in the recursive call takes
					// the else branch and is thrown, rather than recreating tables again.
					inittable = true;
					genericAdd(table, input);
				}
				else
				{
					sqle.printStackTrace();
					t = sqle;
				}
			}
			finally
			{
				try
				{
					if (preparedstatement != null)
						preparedstatement.close();
				}
				catch (SQLException sqle)
				{
					sqle.printStackTrace();
					// A close error is kept only when no earlier error was recorded, so the
					// original failure is the one thrown.
					if (t == null)
						t = sqle;
				}
				finally
				{
					if (t != null)
						throw (t);
				}
			}
		}

		/// <summary>
		/// Binds each value of input to the placeholder at its 1-based position in key order, the
		/// same order in which the Insert and Update text lists the columns.
		/// </summary>
		private void setValues(
		  PreparedStatement preparedstatement,
		  Hashtable input)
		{
			string s;
			Enumeration enumeration;
			int i;
			ByteArrayInputStream bytearrayinputstream;
			enumeration = input.keys();
			// Timestamp is tested before java.util.Date because java.sql.Timestamp is a subclass
			// of it; the other order would bind timestamps through setDate and drop the time of
			// day.
			for (i = 0; i < input.size(); i++)
			{
				s = (string) (enumeration.nextElement());
				// Byte arrays are Base64-encoded and sent as a binary stream whose length is the
				// encoded byte count; genericGet decodes DBLOB and ACL on the way back.
				if (input.@get(s) is sbyte[])
				{
					bytearrayinputstream = new ByteArrayInputStream(com.ms.vjsharp.lang.StringImpl.getBytes(
						CATBase64Utils.encode((sbyte[]) (input.@get(s)))));
					preparedstatement.setBinaryStream(i + 1,
						bytearrayinputstream, bytearrayinputstream.available());
				}
				else if (input.@get(s) is string)
					preparedstatement.setString(i + 1,
						(string) (input
							.@get(s)));
				else if (input.@get(s) is Timestamp)
					preparedstatement.setTimestamp(i + 1,
						new Timestamp(((Timestamp) (input.@get(s))).getTime()));
				else if (input.@get(s) is java.util.Date)
					preparedstatement.setDate(i + 1,
						new java.sql.Date(((java.util.Date) (input.@get(s))).getTime()));
			}
		}

		/// <summary>
		/// Builds "Update &lt;prefix&gt;T set A = ?, B = ?" from the keys of input, adds the where
		/// clause from appendConditions, and binds the values with setValues in the same key order.
		/// </summary>
		public virtual void genericUpdate(
		  string table,
		  Hashtable input,
		  ENOVCondition[] tabCondition)
		{
			if (_trace.isTracing(0))
				_trace.traceText(new System.Text.StringBuilder().Append("Called genericUpdate(").Append(table).Append(",")
					.Append(input).
					Append(")")
					.ToString());
			System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder("Update ");
			stringbuilder.Append(getArgsTable(table));
			stringbuilder.Append(" set ");
			Enumeration enumeration = input.keys();
			for (int i = 0; i < input.size(); i++)
			{
				stringbuilder.Append(getArgs((string) (enumeration.nextElement())));
				stringbuilder.Append(input.size() > i + 1 ? " = ?, " : " = ?");
			}
			// Prepared outside the try, so the finally only closes a statement that was created;
			// unlike genericAdd, a missing table is not created here.
			PreparedStatement preparedstatement = this.getConnection().prepareStatement(appendConditions(stringbuilder, tabCondition).ToString());
			try
			{
				this.setValues(preparedstatement, input);
				preparedstatement.executeUpdate();
			}
			finally
			{
				preparedstatement.close();
			}
		}

		/// <summary>
		/// With an empty condition array no where clause is added and every row of the table is
		/// deleted.
		/// </summary>
		public virtual void genericDelete(
		  string table,
		  ENOVCondition[] tabCondition)
		{
			if (_trace.isTracing(0))
				_trace.traceText(new System.Text.StringBuilder().Append("Called genericDelete(").Append(table).Append(")").ToString());
			System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder("Delete from ");
			stringbuilder.Append(getArgsTable(table));
			this.ExecRequest(appendConditions(stringbuilder, tabCondition).ToString());
		}

		/// <summary>
		/// Appends conditions with no alias and no WSCHILDF renames, unlike prepareGenericGet. For
		/// DID = a and WID &lt;&gt; b it adds " where DID = 'a'  and WID &lt;&gt; 'b'".
		/// </summary>
		private System.Text.StringBuilder appendConditions(
		  System.Text.StringBuilder stringbuilder,
		  ENOVCondition[] tabCondition)
		{
			for (int j = 0; j < tabCondition.Length; j++)
			{
				stringbuilder.Append(j == 0 ? " where " : "  and ");
				stringbuilder.Append(getArgs(tabCondition[j].getName()));
				stringbuilder.Append(' ');
				stringbuilder.Append(getArgs(tabCondition[j].getCondition()));
				stringbuilder.Append(" '");
				stringbuilder.Append(EscapeSqlLiteral(tabCondition[j].getValue()));
				stringbuilder.Append("'");
			}
			return stringbuilder;
		}

		/// <summary>
		/// Connects when needed but can still return null if the connection fails; the failure is
		/// only traced.
		/// </summary>
		private Connection getConnection()
		{
			if (this.con == null && !this.connection())
				_trace.traceText("con is null");
			return this.con;
		}

		/// <summary>
		/// Creates each missing base table, then runs column and view migrations whose errors are
		/// discarded, then creates DOCMETA if it is missing. An error from the first or last step
		/// is remembered and thrown only after all steps have run, a later one replacing an earlier
		/// one.
		/// </summary>
		public virtual void createTableWS()
		{
			_trace.traceText("Called createTableWS()");
			SQLException t = null;
			try
			{
				string createDocument = new System.Text.StringBuilder().Append("CREATE TABLE ")
					.Append(ODTPREFIX)
					.
					Append("DOCUMENT  (  \"DID\" VARCHAR(512) NOT NULL,").Append("\"DCHECK\" VARCHAR(50) ,").Append("\"DPATH\" CLOB(1048576) NOT LOGGED ,").Append("\"DNAME\" VARCHAR(512) NOT NULL ,").Append("\"DCREATEUID\" VARCHAR(100) NOT NULL ,").Append("\"DCREATEDATE\" DATE NOT NULL ,")
					.
					Append("\"DBLOB\" BLOB(41943040) NOT LOGGED,").Append("\"ICON\" VARCHAR(254) ,").Append("\"MIMETYPE\" VARCHAR(50),").Append("\"DOCSIZE\" VARCHAR(50),").Append("\"DTIMESTAMP\" TIMESTAMP)")
					.
					ToString();
				string createWorkspace = new System.Text.StringBuilder().Append("CREATE TABLE ")
					.Append(ODTPREFIX)
					.
					Append("WORKSPACE  (").Append("\"WID\" VARCHAR(512) NOT NULL , ").Append("\"WNAME\" VARCHAR(512) NOT NULL , ").Append("\"WOWNERID\" VARCHAR(100) NOT NULL , ").Append("\"WCREATEDATE\" DATE NOT NULL , ")
					.
					Append("\"ACL\" BLOB(1048576) NOT LOGGED  , ").Append("\"URL\" VARCHAR(254) , ").Append("\"ICONPATH\" VARCHAR(350) , ").Append("\"WLOCK\" VARCHAR(2) , ")
					.
					Append("\"ISEXPOSED\" VARCHAR(2),").Append("\"ROOT\" VARCHAR(2), ").Append("\"SHORT_DESC\" CLOB(1048576) NOT LOGGED, ").Append("\"LONG_DESC\" CLOB(1048576) NOT LOGGED )")
					.
					ToString();
				string createContain = new System.Text.StringBuilder().Append("CREATE TABLE ")
					.Append(ODTPREFIX)
					.
					Append("CONTAIN  (").Append("\"DID\" VARCHAR(512) NOT NULL , ").Append("\"WID\" VARCHAR(512) NOT NULL , ").Append("\"DTIMESTAMP\" TIMESTAMP)")
					.
					ToString();
				string createWsuser = new System.Text.StringBuilder().Append("CREATE TABLE ")
					.Append(ODTPREFIX)
					.
					Append("WSUSER  (").Append("\"WID\" VARCHAR(512) NOT NULL, ").Append("\"UID\" VARCHAR(512) NOT NULL )")
					.
					ToString();
				string createWshierar = new System.Text.StringBuilder().Append("CREATE TABLE ")
					.Append(ODTPREFIX)
					.
					Append("WSHIERAR  (").Append("\"WSFATHERID\" VARCHAR(512) NOT NULL, ").Append("\"WSCHILDID\" VARCHAR(512) NOT NULL )")
					.
					ToString();
				if (this.con == null)
				{
					_trace.traceText("con is null");
					// If no connection can be made, the method returns without migrating or
					// throwing.
					if (!this.connection())
					{
						_trace.traceText("con is null");
						return;
					}
					_trace.traceText("connection has been initialized");
				}
				// Each table is created only when tableExists reports it absent, so the method can
				// run against an existing schema.
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("DOCUMENT")
					.
					ToString()))
					this.ExecRequest(createDocument);
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("WORKSPACE")
					.
					ToString()))
					this.ExecRequest(createWorkspace);
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("CONTAIN")
					.
					ToString()))
					this.ExecRequest(createContain);
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("WSUSER")
					.
					ToString()))
					this.ExecRequest(createWsuser);
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("WSHIERAR")
					.
					ToString()))
					this.ExecRequest(createWshierar);
			}
			catch (SQLException sqle)
			{
				sqle.printStackTrace();
				t = sqle;
			}
			_trace.traceText("trying to migrate tables...");
			try
			{
				string dropDriver = new System.Text.StringBuilder().Append("ALTER TABLE ")
											   .Append(ODTPREFIX)
											   .
											   Append("DOCUMENT ")
											   .Append("DROP COLUMN \"DRIVER\"")
											   .ToString();
				string dropV4dest = new System.Text.StringBuilder().Append("ALTER TABLE ")
												.Append(ODTPREFIX)
												.
												Append("DOCUMENT ")
												.Append("DROP COLUMN \"V4DEST\"")
												.ToString();
				string dropCsslevel = new System.Text.StringBuilder().Append("ALTER TABLE ")
												.Append(ODTPREFIX)
												.
												Append("DOCUMENT ")
												.Append("DROP COLUMN \"CSSLEVEL\"")
												.ToString();
				string dropUrlEncoded = new System.Text.StringBuilder().Append("ALTER TABLE ")
									   .Append(ODTPREFIX)
									   .
									   Append("DOCUMENT ")
									   .Append("DROP COLUMN \"URL_ENCODED\"")
									   .ToString();
				// These run in one try, so the first drop that fails, for example because that
				// column is already gone, skips the drops after it.
				this.ExecRequest(dropDriver);
				this.ExecRequest(dropV4dest);
				this.ExecRequest(dropCsslevel);
				this.ExecRequest(dropUrlEncoded);
			}
			catch (SQLException)
			{
			}
			try
			{
				// On tables just created above, which already declare DTIMESTAMP, this add fails
				// and the error is discarded; a failure on DOCUMENT also skips the CONTAIN add.
				string addDocumentTimestamp = new System.Text.StringBuilder().Append("ALTER TABLE ")
											   .Append(ODTPREFIX)
											   .
											   Append("DOCUMENT ")
											   .Append("ADD COLUMN DTIMESTAMP TIMESTAMP")
											   .ToString();
				this.ExecRequest(addDocumentTimestamp);
				string addContainTimestamp = new System.Text.StringBuilder().Append("ALTER TABLE ")
												.Append(ODTPREFIX)
												.
												Append("CONTAIN ")
												.Append("ADD COLUMN DTIMESTAMP TIMESTAMP")
												.ToString();
				this.ExecRequest(addContainTimestamp);
			}
			catch (SQLException)
			{
			}
			try
			{
				// DOCF is dropped, with errors discarded, so that createViewWS builds it again
				// from the current DOCUMENT and CONTAIN columns.
				string dropDocf = new System.Text.StringBuilder().Append("DROP VIEW ")
											   .Append(ODTPREFIX)
											   .
											   Append("DOCF")
											   .ToString();
				this.ExecRequest(dropDocf);
			}
			catch (SQLException)
			{
			}
			try
			{
				string createDocmeta = new System.Text.StringBuilder().Append("CREATE TABLE ")
											   .Append(ODTPREFIX)
											   .
											   Append("DOCMETA  (").Append("\"DID\" VARCHAR(512) NOT NULL, ")
											   .Append("\"DMETA\" VARCHAR(512) NOT NULL )")
											   .ToString();
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("DOCMETA")
					.
					ToString()))
					this.ExecRequest(createDocmeta);
				java.lang.System.@out.println("...tables successfully created");
			}
			catch (SQLException sqle)
			{
				sqle.printStackTrace();
				t = sqle;
			}
			if (t != null)
				throw (t);
		}

		/// <summary>
		/// Creates the WSCHILDF, DOCF and WSUF views when absent, using con directly, so con must
		/// already be open. Unquoted view names are folded to upper case by the database, which is
		/// why the checks look for upper-case names.
		/// </summary>
		public virtual void createViewWS()
		{
			_trace.traceText("Called createViewWS()");
			SQLException t = null;
			try
			{
				// WSCHILDF and WSUF both join WSHIERAR to WORKSPACE on the child id, renaming
				// WSFATHERID and WSCHILDID to WFID and WCID; they differ only in exposing ROOT or
				// ISEXPOSED.
				string createWschildf = new System.Text.StringBuilder().Append("create view ").Append(ODTPREFIX).Append("wschildf (WFID,WCID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ROOT,SHORT_DESC,LONG_DESC) ")
					.
					Append("as select WSFATHERID,WSCHILDID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ROOT,SHORT_DESC,LONG_DESC ")
					.
					Append("from ")
					.Append(ODTPREFIX).Append("wshierar wsh, ").Append(ODTPREFIX).Append("workspace ws where wsh.WSCHILDID=ws.wid")
					.
					ToString();
				// DOCF takes WID, DID and DTIMESTAMP from CONTAIN, so the timestamp seen through
				// the view is the one stored on each workspace link.
				string createDocf = new System.Text.StringBuilder().Append("create view ").Append(ODTPREFIX).Append("docf (WID,DID,DPATH,DNAME,DCHECK,DCREATEUID,DCREATEDATE,DBLOB,MIMETYPE,DOCSIZE,DTIMESTAMP) ")
					.
					Append("as select contain.WID,contain.DID,DPATH,DNAME,DCHECK,DCREATEUID,DCREATEDATE,DBLOB,MIMETYPE,DOCSIZE, contain.DTIMESTAMP ")
					.
					Append("from ")
					.Append(ODTPREFIX).Append("contain contain,").Append(ODTPREFIX).Append("document doc where contain.did=doc.did")
					.
					ToString();
				string createWsuf = new System.Text.StringBuilder().Append("create view ").Append(ODTPREFIX).Append("wsuf (WFID,WCID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ISEXPOSED,SHORT_DESC,LONG_DESC) ")
					.
					Append("as select WSFATHERID,WSCHILDID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ISEXPOSED,SHORT_DESC,LONG_DESC ")
					.
					Append("from ")
					.Append(ODTPREFIX).Append("wshierar wsh,").Append(ODTPREFIX).Append("workspace ws where wsh.WSCHILDID=ws.wid")
					.
					ToString();
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("WSCHILDF")
					.
					ToString()))
					this.ExecRequest(createWschildf);
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("DOCF")
					.
					ToString()))
					this.ExecRequest(createDocf);
				if (!this.con.getMetaData().tableExists(new System.Text.StringBuilder().Append(ODTPREFIX).Append("WSUF")
					.
					ToString()))
					this.ExecRequest(createWsuf);
			}
			catch (SQLException sqle)
			{
				sqle.printStackTrace();
				t = sqle;
			}
			if (t != null)
				throw (t);
		}

		/// <summary>
		/// Returns null for a name not in the map, which StringBuilder.Append writes as nothing.
		/// </summary>
		private string getArgs(string arg)
		{
			return (string) (Equivalence.@get(arg));
		}

		/// <summary>
		/// An unknown table name yields the prefix alone.
		/// </summary>
		private string getArgsTable(string arg)
		{
			string s = (string) (EquivalenceTable.@get(arg));
			return new System.Text.StringBuilder().Append(ODTPREFIX).Append(s).ToString();
		}

		private string getArgsRetour(string arg)
		{
			return (string) (EquivalenceRetour.@get(arg));
		}

	}

	public abstract class GenericConnect
	{
		/// <summary>
		/// Supplies the url, user and password that connection reads.
		/// </summary>
		public com.quavanex.catjsystem.CATSetting _settings;

		/// <summary>
		/// Shared by every query method and opened lazily; null until a connection succeeds.
		/// </summary>
		public Connection con;

		// the logical names of both back ends: tables, columns and conditions
		protected static void fillEquivalence(Hashtable equivalence, Hashtable equivalenceTable, Hashtable equivalenceRetour)
		{
			// Every table and view name maps to itself, so getArgsTable only adds the prefix.
			foreach (string s in "DOCUMENT WORKSPACE CONTAIN WSUSER WSHIERAR DOCMETA WSCHILDF DOCF WSUF".Split(' '))
				equivalenceTable.put(s, s);
			// Column names map to themselves in both directions.
			foreach (string s in ("DID DCHECK DPATH DNAME DCREATEUID DCREATEDATE DBLOB ICON MIMETYPE DOCSIZE DTIMESTAMP WID WNAME WOWNERID "
				+ "WCREATEDATE ACL URL ICONPATH WLOCK ISEXPOSED ROOT SHORT_DESC LONG_DESC UID WSFATHERID WSCHILDID DMETA WFID WCID").Split(' '))
			{
				equivalence.put(s, s);
				equivalenceRetour.put(s, s);
			}
			// Comparison operators share the map with columns, so getArgs also looks up each
			// condition's operator; one not listed, such as IN, becomes null and is written as
			// nothing.
			foreach (string s in "= <> < > <= >= LIKE".Split(' '))
				equivalence.put(s, s);
		}
	}
}
