/*
 * Every test gets its back end through Open, which builds dbConnect or OracleConnect from a
 * settings file. Fresh first drops the views and tables through a Connection of its own, so each
 * test starts on an empty database and can still inspect the schema through that connection
 * afterwards. Row turns alternating name and value arguments into a Hashtable row, and Workspace
 * fills a whole workspace row with a fixed date and the Acl bytes. Tests of one kind share the
 * database named in its settings file, so parallel runs are turned off.
 */
using System.IO;
using com.quavanex.catjsystem;
using com.quavanex.catjsystem.catjdbc;
using com.quavanex.enovfederationaccess.enovfdasoap;
using com.quavanex.enovfederationaccess.enovfedeutils;
using java.sql;
using java.util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each member of IFavoritesPersistency through dbConnect (DB2) and OracleConnect (Oracle), on the MariaDB stand-in of stubs/mariadb.sh.
public class FavoritesTests
{
	/// <summary>
	/// Zero, negative values and both sbyte extremes (127 and -128), so a BLOB round trip that
	/// shifts signs or loses bytes fails the equality checks.
	/// </summary>
	static readonly sbyte[] Acl = { 0, -1, 65, 39, 127, -128 };

	static IFavoritesPersistency Open(string kind, string settings)
	{
		GenericConnect backEnd = kind == "Oracle" ? new OracleConnect() : new dbConnect();
		backEnd._settings = new CATSetting(settings);
		return (IFavoritesPersistency)backEnd;
	}

	// the back end on an emptied database, and a connection of its own to that database
	static IFavoritesPersistency Fresh(string kind, out Connection database)
	{
		CATSetting settings = new CATSetting("settings/" + kind + ".CATSettings");
		database = new Connection(settings.getValue("url"), settings.getValue("user"), settings.getValue("password"));
		// "if exists" lets this run on a database where nothing has been created yet; views go
		// first, then the tables they read.
		database.createStatement().executeUpdate("drop view if exists wschildf, docf, wsuf");
		database.createStatement().executeUpdate("drop table if exists document, workspace, contain, wsuser, wshierar, docmeta");
		return Open(kind, "settings/" + kind + ".CATSettings");
	}

	static Hashtable Row(params object[] namesAndValues)
	{
		Hashtable row = new Hashtable();
		for (int i = 0; i < namesAndValues.Length; i += 2)
			row.put(namesAndValues[i], namesAndValues[i + 1]);
		return row;
	}

	static Hashtable Workspace(string id, string name) =>
		Row("WID", id, "WNAME", name, "WOWNERID", "alice", "WCREATEDATE", new java.util.Date(1765324800000L), "ACL", Acl);

	static ENOVCondition[] Where(string name, string condition, string value) => new[] { new ENOVCondition(name, condition, value) };

	[Theory, InlineData("DB2"), InlineData("Oracle")]
	public void ConnectionOpensFromTheSettingsAndAnswersFalseOnAWrongPassword(string kind)
	{
		string settings = "settings/" + kind + ".CATSettings";
		Assert.True(Open(kind, settings).connection());
		string wrong = Path.GetTempFileName();
		// Prefixing the password value makes it wrong; connection() is expected to answer false
		// rather than throw.
		File.WriteAllText(wrong, File.ReadAllText(settings).Replace("password=", "password=wrong"));
		Assert.False(Open(kind, wrong).connection());
	}

	[Theory, InlineData("DB2"), InlineData("Oracle")]
	public void TablesAndViewsAreCreatedAndASecondCallDoesNotFail(string kind)
	{
		IFavoritesPersistency favorites = Fresh(kind, out Connection database);
		// The second round checks that creating tables and views that already exist does not fail.
		for (int call = 0; call < 2; call++)
		{
			favorites.createTableWS();
			favorites.createViewWS();
		}
		foreach (string name in "DOCUMENT WORKSPACE CONTAIN WSUSER WSHIERAR DOCMETA WSCHILDF DOCF WSUF".Split(' '))
			Assert.True(database.getMetaData().tableExists(name), name);
	}

	[Theory, InlineData("DB2"), InlineData("Oracle")]
	public void AddOnAnEmptyDatabaseCreatesTablesAndViewsOnceAndKeepsEachKindOfValue(string kind)
	{
		IFavoritesPersistency favorites = Fresh(kind, out Connection database);
		favorites.genericAdd("DOCUMENT", Row("DID", "D1", "DNAME", "plan.txt", "DCREATEUID", "alice", "DCREATEDATE",
			new java.util.Date(1765324800000L), "DTIMESTAMP", new Timestamp(1765368245000L), "DBLOB", Acl));
		// ICON is never given a value, so it has to read back as null.
		Hashtable row = favorites.genericGet("DOCUMENT", Where("DID", "=", "D1"), new[] { "DNAME", "DCREATEDATE", "DTIMESTAMP", "DBLOB", "ICON" }).get(0);
		Assert.Equal("plan.txt", row.get("DNAME"));
		// The java.util.Date of 1765324800000 ms reads back as midnight of 2025-12-10.
		Assert.Equal("2025-12-10 00:00:00", row.get("DCREATEDATE"));
		// 1765368245000 ms is 43445 s after that midnight, which is 12:04:05.
		Assert.Equal("2025-12-10 12:04:05", row.get("DTIMESTAMP"));
		Assert.Equal(Acl, (sbyte[])row.get("DBLOB"));
		Assert.Null(row.get("ICON"));
		Assert.True(database.getMetaData().tableExists("WSUF"));
		// docmeta is dropped behind the back end's back. The SQLException on the next add shows
		// that genericAdd does not create the tables again.
		database.createStatement().executeUpdate("drop table docmeta");
		Assert.Throws<SQLException>(() => favorites.genericAdd("DOCMETA", Row("DID", "D1", "DMETA", "m")));
	}

	[Theory, InlineData("DB2"), InlineData("Oracle")]
	public void GetReadsTheMatchingRowsWithTheWorkspaceHierarchyRenames(string kind)
	{
		IFavoritesPersistency favorites = Fresh(kind, out _);
		favorites.genericAdd("WORKSPACE", Workspace("F", "father"));
		favorites.genericAdd("WORKSPACE", Workspace("C", "l'enfant"));
		favorites.genericAdd("WORKSPACE", Workspace("O", "l'autre"));
		favorites.genericAdd("WSHIERAR", Row("WSFATHERID", "F", "WSCHILDID", "C"));
		// O is its own father, and its name "l'autre" also matches "l'%". The single result
		// therefore shows that both conditions must hold together. The apostrophes check that
		// values are quoted correctly.
		favorites.genericAdd("WSHIERAR", Row("WSFATHERID", "O", "WSCHILDID", "O"));
		ENOVContainer children = favorites.genericGet("WSCHILDF",
			new[] { new ENOVCondition("WSFATHERID", "=", "F"), new ENOVCondition("WNAME", "LIKE", "l'%") }, new[] { "WSCHILDID", "WNAME", "ACL" });
		Assert.Equal(1, children.size());
		Assert.Equal("C", children.get(0).get("WSCHILDID"));
		Assert.Equal("l'enfant", children.get(0).get("WNAME"));
		Assert.Equal(Acl, (sbyte[])children.get(0).get("ACL"));
	}

	[Theory, InlineData("DB2"), InlineData("Oracle")]
	public void UpdateSetsValuesOnTheMatchingRowsOnly(string kind)
	{
		IFavoritesPersistency favorites = Fresh(kind, out _);
		favorites.genericAdd("WORKSPACE", Workspace("W1", "one"));
		favorites.genericAdd("WORKSPACE", Workspace("W2", "two"));
		sbyte[] acl = { 7, -7 };
		// The value holds an apostrophe and a new ACL BLOB. W2 keeps the original Acl, which shows
		// that only the row matched by the condition changes.
		favorites.genericUpdate("WORKSPACE", Row("WNAME", "it's one", "ACL", acl), Where("WID", "=", "W1"));
		Hashtable one = favorites.genericGet("WORKSPACE", Where("WID", "=", "W1"), new[] { "WNAME", "ACL" }).get(0);
		Hashtable two = favorites.genericGet("WORKSPACE", Where("WID", "=", "W2"), new[] { "WNAME", "ACL" }).get(0);
		Assert.Equal("it's one", one.get("WNAME"));
		Assert.Equal(acl, (sbyte[])one.get("ACL"));
		Assert.Equal("two", two.get("WNAME"));
		Assert.Equal(Acl, (sbyte[])two.get("ACL"));
	}

	[Theory, InlineData("DB2"), InlineData("Oracle")]
	public void DeleteRemovesTheMatchingWorkspaceUsersByTheirUid(string kind)
	{
		IFavoritesPersistency favorites = Fresh(kind, out _);
		favorites.genericAdd("WSUSER", Row("WID", "W1", "UID", "alice"));
		favorites.genericAdd("WSUSER", Row("WID", "W1", "UID", "bob"));
		// Both conditions must match, so only alice's row for W1 goes and bob's stays.
		favorites.genericDelete("WSUSER", new[] { new ENOVCondition("WID", "=", "W1"), new ENOVCondition("UID", "=", "alice") });
		ENOVContainer users = favorites.genericGet("WSUSER", Where("WID", "=", "W1"), new[] { "UID" });
		Assert.Equal(1, users.size());
		Assert.Equal("bob", users.get(0).get("UID"));
	}
}
