// The library's one short example: dotnet run --project example -- db2 (or oracle), after bash stubs/mariadb.sh.
// A workspace, a document and the CONTAIN row joining them; the workspace's documents read through
// the DOCF view, the document renamed, then deleted.
using com.quavanex.catjsystem;
using com.quavanex.enovfederationaccess.enovfdasoap;
using com.quavanex.enovfederationaccess.enovfedeutils;
using java.util;

string kind = args.Length > 0 && args[0] == "oracle" ? "Oracle" : "DB2";
GenericConnect backEnd = kind == "Oracle" ? new OracleConnect() : new dbConnect();
backEnd._settings = new CATSetting("settings/" + kind + ".CATSettings");
IFavoritesPersistency favorites = (IFavoritesPersistency)backEnd;

java.util.Date today = new java.util.Date(System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
favorites.genericAdd("WORKSPACE", Row("WID", "W1", "WNAME", "Projects", "WOWNERID", "alice", "WCREATEDATE", today));
favorites.genericAdd("DOCUMENT", Row("DID", "D1", "DNAME", "plan.txt", "DCREATEUID", "alice", "DCREATEDATE", today));
favorites.genericAdd("CONTAIN", Row("DID", "D1", "WID", "W1"));
Print("added");
favorites.genericUpdate("DOCUMENT", Row("DNAME", "plan-v2.txt"), new[] { new ENOVCondition("DID", "=", "D1") });
Print("renamed");
favorites.genericDelete("DOCUMENT", new[] { new ENOVCondition("DID", "=", "D1") });
Print("deleted");

void Print(string step)
{
    ENOVContainer documents = favorites.genericGet("DOCF", new[] { new ENOVCondition("WID", "=", "W1") }, new[] { "DID", "DNAME" });
    System.Console.WriteLine(step + ": " + documents.size() + " document(s) in W1");
    for (int i = 0; i < documents.size(); i++)
        System.Console.WriteLine("  " + documents.get(i).get("DID") + " " + documents.get(i).get("DNAME"));
}

static Hashtable Row(params object[] namesAndValues)
{
    Hashtable row = new Hashtable();
    for (int i = 0; i < namesAndValues.Length; i += 2)
        row.put(namesAndValues[i], namesAndValues[i + 1]);
    return row;
}
