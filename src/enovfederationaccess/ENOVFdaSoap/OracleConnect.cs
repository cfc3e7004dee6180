using java.io;
using java.lang;
using java.util;
using com.quavanex.catjsystem.catjsymonitor;
using com.quavanex.enovfederationaccess.enovfedeutils;
using SQLException = java.sql.SQLException;
using ResultSet = com.quavanex.catjsystem.catjdbc.ResultSet;
using Statement = com.quavanex.catjsystem.catjdbc.Statement;
using Blob = com.quavanex.catjsystem.catjdbc.Blob;

namespace com.quavanex.enovfederationaccess.enovfdasoap
{
   public partial class OracleConnect : GenericConnect, IFavoritesPersistency
   {
      private static Hashtable Equivalence = null;
      private static Hashtable EquivalenceTable = null;
      private static Hashtable EquivalenceRetour = null;
      public static string url = null;
      private bool inittable = false;

     /**
      * logger
      */
      private static CATIMonitor _trace = CATTraceServices.getTrace("com.quavanex.enovfederationaccess.enovfdasoap.OracleConnect");

       // schema prefix of all tables
       private static string ODTPREFIX = "";

      // CTR
      public OracleConnect()
      {
      }

      private void ExecRequest(string sqlrequest)
      {
       if (_trace.isTracing(0))
           _trace.traceText("Called ExecRequest("+sqlrequest+")");
       ResultSet result  = null;
       Statement statement = null;
       if (con == null)
       {
         _trace.traceText("con is null");
         if (connection() == false)
         _trace.traceText("con is null");
         else _trace.traceText("connection has been initialized");
       }
       try
       {
         statement = con.createStatement();
         statement.executeUpdate(sqlrequest);
       }
       catch (SQLException e)
       {
         _trace.traceText("erreur ds ExecRequest="+e);
         throw;
       }
       finally
       {
          try{if(result != null)result.close();}
          catch(SQLException e) { e.printStackTrace(); throw;}
          try{if(statement != null)statement.close();}
          catch(SQLException e) { e.printStackTrace(); throw;}
       }
      }

      private StringBuffer prepareGenericGet(string table, string tableInstName, ENOVCondition[] tabCondition, string[] output)
      {
       if (_trace.isTracing(0))
       {
           _trace.traceText(
           ("Called genericGet("+table+","+formatTableToString(tabCondition)+","+
           formatTableToString(output)+")"));
       }
         StringBuffer requete = new StringBuffer("Select");
         int l_sizeoutput = output.Length;

         for (int i = 0; i < l_sizeoutput; i++)
         {
            if (l_sizeoutput > (i+1))
               if (StringUtils.equals(table, "WSCHILDF") && StringUtils.equalsIgnoreCase(getArgs(output[i]),"WSCHILDID"))
                  requete.append(" WCID,")   ;
               else
               {
                  requete.append(' ');
                  requete.append(getArgs(output[i]));
                  requete.append(',');
               }
            if (l_sizeoutput == (i+1))
               if (StringUtils.equals(table, "WSCHILDF") && StringUtils.equalsIgnoreCase(getArgs(output[i]),"WSCHILDID"))
                  requete.append(" WCID ");
               else
               {
                  requete.append(' ');
                  requete.append(getArgs(output[i]));
                  requete.append(' ');
               }
         }
         requete.append("from ");
         requete.append(getArgsTable(table));
         int l_sizecondition = tabCondition.Length;
         if (l_sizecondition > 0)
         {
           requete.append(" where ");
           for (int i = 0; i < l_sizecondition; i++)
           {
             string valcond = getArgs(tabCondition[i].getCondition());
             if (l_sizecondition > (i+1))
             {
              string  valname = getArgs(tabCondition[i].getName());
              if (StringUtils.equals(table, "WSCHILDF") &&
                  StringUtils.equals(valname, "WSFATHERID"))
                  requete.append("WFID ");
               else
               if (StringUtils.equals(table, "WSCHILDF") &&
                  StringUtils.equals(valname, "WSCHILDID"))
                  requete.append("WCID ");
               else
                  requete.append(valname);
              requete.append(valcond);
              requete.append("'");
              requete.append(quoteValue(tabCondition[i].getValue()));
              requete.append("'  and ");
             }
             if (l_sizecondition == (i+1))
             {
                string valname =getArgs(tabCondition[i].getName());
                if (StringUtils.equals(table, "WSCHILDF") &&
                  StringUtils.equals(valname, "WSFATHERID"))
                  requete.append("WFID ");
                else
               if (StringUtils.equals(table, "WSCHILDF") &&
                  StringUtils.equals(valname, "WSCHILDID"))
                  requete.append("WCID ");
               else
                  requete.append(valname);
                requete.append(valcond);
                requete.append("'");
                requete.append(quoteValue(tabCondition[i].getValue()));
                requete.append("'");
             }
           }
         }
         return requete;
      }

      // doubles single quotes so a value stays inside its SQL string literal
      private static string quoteValue(object value)
      {
         if (value == null)
            return null;
         return value.ToString().Replace("'", "''");
      }

      // CS2
      private void PutBlobIn(ResultSet rs, sbyte[] blobdata)
      {
         Blob data = rs.getBlob(1);
         OutputStream ostr = null;
         try
         {
           ostr = data.setBinaryStream(0L);
           ostr.write(blobdata);
         }
         finally
         {
           if (ostr != null)
           {
             ostr.close();
             ostr = null;
           }
         }
      }

       public virtual void createTableWS()
       {
       _trace.traceText("Called createTableWS()");
       string l_DocStr=null;
       string l_WorkspaceStr=null;
       string l_ContainStr=null;
       string l_WSUserStr=null;
       string l_WsHierarchieStr=null;

       try
       {
           // Create "DOCUMENT" table
           l_DocStr = new StringBuffer()
                 .append("CREATE TABLE ") .append(ODTPREFIX).append("DOCUMENT  (  \"DID\" VARCHAR(512) NOT NULL ,")
                 .append("\"DCHECK\" VARCHAR(50) ,")
                 .append("\"DPATH\" CLOB, ")
                 .append("\"DNAME\" VARCHAR(512) NOT NULL ,")
                 .append("\"DCREATEUID\" VARCHAR(100) NOT NULL ,")
                 .append("\"DCREATEDATE\" DATE NOT NULL ,")
                 .append("\"DBLOB\" BLOB,")
                 .append("\"ICON\" VARCHAR(254) ,")
                 .append("\"MIMETYPE\" VARCHAR(50),")
                 .append("\"DOCSIZE\" VARCHAR(50),")
                 .append("\"DTIMESTAMP\" TIMESTAMP,")
                 .append("PRIMARY KEY(DID))")
                 .ToString();
               // Create "WORKSPACE" table
           l_WorkspaceStr = new StringBuffer()
                 .append("CREATE TABLE ") .append(ODTPREFIX).append("WORKSPACE  (")
                 .append("\"WID\" VARCHAR(512) NOT NULL , ")
                 .append("\"WNAME\" VARCHAR(512) NOT NULL , ")
                 .append("\"WOWNERID\" VARCHAR(100) NOT NULL , ")
                 .append("\"WCREATEDATE\" DATE NOT NULL , ")
                 .append("\"ACL\" BLOB , ")
                 .append("\"URL\" VARCHAR(254) , ")
                 .append("\"ICONPATH\" VARCHAR(350) , ")
                 .append("\"WLOCK\" VARCHAR(2) , ")
                 .append("\"ISEXPOSED\" VARCHAR(2),")
                 .append("\"ROOT\" VARCHAR(2),")
                 .append("\"SHORT_DESC\" CLOB, ")
                 .append("\"LONG_DESC\" CLOB, ")
                 .append("PRIMARY KEY(WID) )")
                 .ToString();
           // Create "CONTAIN" table
           l_ContainStr = new StringBuffer()
                 .append("CREATE TABLE ") .append(ODTPREFIX).append("CONTAIN  (")
                 .append("\"DID\" VARCHAR(512) NOT NULL , ")
                 .append("\"WID\" VARCHAR(512) NOT NULL , ")
                 .append("\"DTIMESTAMP\" TIMESTAMP)")
                 .ToString();
           l_WSUserStr = new StringBuffer()
                 .append("CREATE TABLE ") .append(ODTPREFIX).append("WSUSER  (")
                 .append("\"WID\" VARCHAR(512) NOT NULL, ")
                 .append("\"ID\" VARCHAR(512) NOT NULL, ")
                 .append("PRIMARY KEY(ID) )")
                 .ToString();
           l_WsHierarchieStr = new StringBuffer()
                 .append("CREATE TABLE ") .append(ODTPREFIX).append("WSHIERAR  (")
                 .append("\"WSFATHERID\" VARCHAR(512) NOT NULL, ")
                 .append("\"WSCHILDID\" VARCHAR(512) NOT NULL )")
                 .ToString();

           if (con == null)
           {
               _trace.traceText("con is null");
               if (connection() == false)
               {
                   _trace.traceText("con is null");
                   return;
               }
               else _trace.traceText("connection has been initialized");
           }
           ExecRequest(l_DocStr);
           ExecRequest(l_WorkspaceStr);
           ExecRequest(l_ContainStr);
           ExecRequest(l_WSUserStr);
           ExecRequest(l_WsHierarchieStr);
        }
        catch (SQLException)
        {
        }

           _trace.traceText("trying to migrate tables...");
           // 'migration': removed unused columns.
           // ignore eventual error (when tables are already new-style)
           try
           {
               string l_DropColDriver = new StringBuffer()
               .append("ALTER TABLE ") .append(ODTPREFIX).append("DOCUMENT ")
               .append("DROP COLUMN \"DRIVER\"")
               .ToString();
               string l_DropColV4Dest = new StringBuffer()
               .append("ALTER TABLE ") .append(ODTPREFIX).append("DOCUMENT ")
               .append("DROP COLUMN \"V4DEST\"")
               .ToString();
               string l_DropColCSSLEVEL = new StringBuffer()
               .append("ALTER TABLE ") .append(ODTPREFIX).append("DOCUMENT ")
               .append("DROP COLUMN \"CSSLEVEL\"")
               .ToString();
               string l_DropColEncode = new StringBuffer()
               .append("ALTER TABLE ") .append(ODTPREFIX).append("DOCUMENT ")
               .append("DROP COLUMN \"URL_ENCODED\"")
               .ToString();
               ExecRequest(l_DropColDriver);
               ExecRequest(l_DropColV4Dest);
               ExecRequest(l_DropColCSSLEVEL);
               ExecRequest(l_DropColEncode);
           }
           catch (SQLException)
           {
           }

           // MigrateTable: add specific timestamps for document and containment
           // to force updating of physical files when a given doc is modified.
           // ignore eventual error (when tables are already new-style)
           try
           {
               string l_AddDocTimestampCol = new StringBuffer()
               .append("ALTER TABLE ") .append(ODTPREFIX).append("DOCUMENT ")
               .append("ADD DTIMESTAMP TIMESTAMP")
               .ToString();
               ExecRequest(l_AddDocTimestampCol);
                string  l_AddContainTimestampCol = new StringBuffer()
               .append("ALTER TABLE ") .append(ODTPREFIX).append("CONTAIN ")
               .append("ADD DTIMESTAMP TIMESTAMP")
               .ToString();
               ExecRequest(l_AddContainTimestampCol);
           }
           catch (SQLException)
           {
           }

          _trace.traceText("trying to ad timestamp column old database...");
           // replace the view by a table (used for doc-metadata mappings)
           // ignore eventual error (should happen only for first table creation)
           try
           {
               string l_DropDocf = new StringBuffer()
               .append("DROP VIEW ") .append(ODTPREFIX).append("DOCF")
               .ToString();
               ExecRequest(l_DropDocf);
           }
           catch (SQLException)
           {
           }
           try
           {
               string l_DocMetaStr = new StringBuffer()
                 .append("CREATE TABLE ") .append(ODTPREFIX).append("DOCMETA  (")
                 .append("\"DID\" VARCHAR(512) NOT NULL, ")
                 .append("\"DMETA\" VARCHAR(512) NOT NULL )")
                 .ToString();
               ExecRequest(l_DocMetaStr);
               java.lang.System.@out.println("...tables successfully created");
           }
           catch (SQLException)
           {
           }

           return;
       }

      private string getArgs(string arg)
      {
         return (string)Equivalence.get(arg);
      }

      private string getArgsTable(string arg)
      {
         string s_TabName =(string)EquivalenceTable.get(arg);
         return ODTPREFIX+ s_TabName;
      }

      private string getArgsRetour(string arg)
      {
         return (string)EquivalenceRetour.get(arg);
      }
   }
}
