/*
 * Persists workspaces, documents and their links in an Oracle database through the catjdbc
 * classes, turning generic table operations on logical names into SQL. Three static Hashtables,
 * filled in the static constructor, map logical table and column names to physical ones and map
 * result columns back. Reads build a SELECT with quoted literal values and return one Hashtable
 * per row. Inserts and updates bind values to a prepared statement, put EMPTY_BLOB() for byte
 * arrays, then write those bytes by reselecting the rows for update. The connection con is opened
 * lazily, and an insert failing on a missing table or column creates the schema and retries once.
 */
using java.io;
using java.lang;
using java.util;
using com.quavanex.catjsystem.catjsymonitor;
using com.quavanex.enovfederationaccess.enovfedeutils;
using SQLException = java.sql.SQLException;
using ResultSet = com.quavanex.catjsystem.catjdbc.ResultSet;
using Statement = com.quavanex.catjsystem.catjdbc.Statement;
using Blob = com.quavanex.catjsystem.catjdbc.Blob;
using Connection = com.quavanex.catjsystem.catjdbc.Connection;
using PreparedStatement = com.quavanex.catjsystem.catjdbc.PreparedStatement;

namespace com.quavanex.enovfederationaccess.enovfdasoap
{
   public partial class OracleConnect : GenericConnect, IFavoritesPersistency
   {
      /// <summary>
      /// Maps a logical column name to the name written in SQL; getArgs also looks up condition
      /// operators here, so they need entries too.
      /// </summary>
      private static Hashtable Equivalence = null;
      /// <summary>
      /// Maps a logical table name to the physical table or view name, without ODTPREFIX; read only
      /// through getArgsTable.
      /// </summary>
      private static Hashtable EquivalenceTable = null;
      /// <summary>
      /// Reverse of Equivalence for result columns, so rows returned by genericGet are keyed by
      /// logical name.
      /// </summary>
      private static Hashtable EquivalenceRetour = null;
      /// <summary>
      /// When set, connection() uses this URL instead of the url setting; being static, it applies
      /// to every instance.
      /// </summary>
      public static string url = null;
      /// <summary>
      /// Set once genericAdd has run the table and view creation, so a second missing-table error
      /// is rethrown instead of retried; kept per instance.
      /// </summary>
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

      // logical names as for dbConnect; WSUSER's user column is ID here
      static OracleConnect()
      {
         // Hashtable.put replaces an existing entry, so the two puts below win over anything
         // fillEquivalence stored for UID or ID.
         fillEquivalence(Equivalence = new Hashtable(), EquivalenceTable = new Hashtable(), EquivalenceRetour = new Hashtable());
         Equivalence.put("UID", "ID");
         EquivalenceRetour.put("ID", "UID");
      }

      // opens con: the class's url, else the one of the settings
      public virtual bool connection()
      {
         // url is read at each call, so changing it affects only connections opened afterwards.
         string l_url = (url != null) ? url : _settings.getValue("url");
         try
         {
            // User and password always come from the settings, even when the URL comes from the
            // static field.
            con = new Connection(l_url, _settings.getValue("user"), _settings.getValue("password"));
            return true;
         }
         catch (SQLException e)
         {
            // On failure con is left as it was and false is returned; callers only trace it or
            // stop.
            _trace.traceText("erreur ds connection="+e);
            return false;
         }
      }

      // con, opened on first use
      private Connection getConnection()
      {
         // connection() is tried only while con is null, so a failed attempt is repeated on the
         // next call; if it fails again, null is returned.
         if (con == null && connection() == false)
            _trace.traceText("con is null");
         return con;
      }

      /// <summary>
      /// Runs one statement with executeUpdate, used for CREATE, ALTER, DROP and DELETE; it opens
      /// con first if needed, and an SQLException is traced and rethrown so createTableWS can
      /// ignore each failing step on its own.
      /// </summary>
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
          // Closing in finally releases the statement whether the update succeeded or threw.
          try{if(result != null)result.close();}
          catch(SQLException e) { e.printStackTrace(); throw;}
          try{if(statement != null)statement.close();}
          catch(SQLException e) { e.printStackTrace(); throw;}
       }
      }

      /// <summary>
      /// Builds the SELECT text for genericGet with values written as quoted literals, not bound:
      /// output {A, B} mapped to COLA, COLB with one condition N = x gives "Select COLA, COLB from
      /// T where N ='x'". The order of output fixes the column positions genericGet reads.
      /// </summary>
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

         // Every column but the last ends with a comma and the last with a space, so the list
         // needs no trimming before "from ".
         for (int i = 0; i < l_sizeoutput; i++)
         {
            // For WSCHILDF, whose view exposes the child id as WCID, a mapped name equal to
            // WSCHILDID in any case is written as WCID.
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
         // With no conditions no where clause is added, so every row of the table is read.
         int l_sizecondition = tabCondition.Length;
         if (l_sizecondition > 0)
         {
           requete.append(" where ");
           for (int i = 0; i < l_sizecondition; i++)
           {
             // The operator also goes through getArgs, so it must be a key of Equivalence like the
             // column names.
             string valcond = getArgs(tabCondition[i].getCondition());
             if (l_sizecondition > (i+1))
             {
              string  valname = getArgs(tabCondition[i].getName());
              // On WSCHILDF the father and child ids are written as WFID and WCID, the view's
              // names; the mapped name is compared case-sensitively here.
              if (StringUtils.equals(table, "WSCHILDF") &&
                  StringUtils.equals(valname, "WSFATHERID"))
                  requete.append("WFID ");
               else
               if (StringUtils.equals(table, "WSCHILDF") &&
                  StringUtils.equals(valname, "WSCHILDID"))
                  requete.append("WCID ");
               else
                  requete.append(valname).append(' ');
              requete.append(valcond);
              requete.append("'");
              // quoteValue doubles single quotes so the value cannot end the literal; the operator
              // is followed directly by the quote, as in N ='x'.
              requete.append(quoteValue(tabCondition[i].getValue()));
              // Two spaces and "and " separate this condition from the next one; the last
              // condition below gets none.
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
                  requete.append(valname).append(' ');
                requete.append(valcond);
                requete.append("'");
                requete.append(quoteValue(tabCondition[i].getValue()));
                requete.append("'");
             }
           }
         }
         return requete;
      }

      // the elements of an array as text, for the traces
      private static string formatTableToString(object[] p_table)
      {
         // string.Join calls ToString on each element; the result only goes into trace text.
         return "[" + string.Join(",", p_table) + "]";
      }

      /// <summary>
      /// Runs the query from prepareGenericGet and returns one Hashtable per row in result order;
      /// columns are read by position, so output[i] is column i + 1.
      /// </summary>
      public virtual ENOVContainer genericGet(string table, ENOVCondition[] tabCondition, string[] output)
      {
         ENOVContainer l_rows = new ENOVContainer();
         // getConnection opens con on first use; the statement is closed in finally even when the
         // query throws.
         Statement statement = getConnection().createStatement();
         try
         {
            ResultSet rs = statement.executeQuery(prepareGenericGet(table, null, tabCondition, output).ToString());
            // one Hashtable a row, NULL columns left out, blobs read through their locator
            while (rs.next())
            {
               Hashtable l_row = new Hashtable();
               for (int i = 0; i < output.Length; i++)
               {
                  string l_column = getArgs(output[i]);
                  object l_value;
                  // DBLOB and ACL are the BLOB columns of DOCUMENT and WORKSPACE; their bytes are
                  // read whole from position 1, and every other column is read as a string.
                  if (StringUtils.equals(l_column, "DBLOB") || StringUtils.equals(l_column, "ACL"))
                  {
                     Blob l_blob = rs.getBlob(i + 1);
                     l_value = (l_blob == null) ? null : l_blob.getBytes(1, (int)l_blob.length());
                  }
                  else
                     l_value = rs.getString(i + 1);
                  // A NULL column adds no key, so callers see NULL as a missing entry; the key
                  // comes from the mapped output name, so WSCHILDID keeps its logical key though
                  // it was selected as WCID.
                  if (l_value != null)
                     l_row.put(getArgsRetour(l_column), l_value);
               }
               l_rows.add(l_row);
            }
            rs.close();
         }
         finally
         {
            statement.close();
         }
         return l_rows;
      }

      /// <summary>
      /// Inserts one row whose columns are the keys of input; byte arrays go in as empty blobs and
      /// are then written by writeBlobs on the row found by its string values.
      /// </summary>
      public virtual void genericAdd(string table, Hashtable input)
      {
         if (_trace.isTracing(0))
            _trace.traceText("Called genericAdd("+table+","+input+")");
         StringBuffer l_columns = new StringBuffer("Insert into ").append(getArgsTable(table)).append(" (");
         StringBuffer l_values = new StringBuffer(") values (");
         // the new row is found back by its string values, to write its blobs
         System.Collections.Generic.List<ENOVCondition> l_found = new System.Collections.Generic.List<ENOVCondition>();
         // Keys are walked in Hashtable order here and again in execValues and writeBlobs; markers
         // and bound values line up only while input is not changed in between.
         Enumeration l_keys = input.keys();
         for (int i = 0; i < input.size(); i++)
         {
            string l_key = (string)l_keys.nextElement();
            l_columns.append(i > 0 ? ", " : "").append(getArgs(l_key));
            // A byte array gets EMPTY_BLOB() and no bind; every other value gets a ? marker.
            l_values.append(i > 0 ? ", " : "").append(marker(input.get(l_key)));
            // Only string values become conditions with "=", so {K="v", B=bytes} writes B on rows
            // where K's column = 'v'; dates are left out, so any row sharing all the strings gets
            // the blob too.
            if (input.get(l_key) is string)
               l_found.Add(new ENOVCondition(l_key, "=", (string)input.get(l_key)));
         }
         try
         {
            // The text is columns then values, e.g. "Insert into T (C1, C2) values (?,
            // EMPTY_BLOB())" for a string and a byte array.
            execValues(l_columns.append(l_values.ToString()).append(")").ToString(), input);
            writeBlobs(table, input, whereClause(l_found.ToArray()));
         }
         catch (SQLException e)
         {
            // missing table (942) or column (904): create tables and views once, then retry
            if ((e.getErrorCode() == 942 || e.getErrorCode() == 904) && !inittable)
            {
               createTableWS();
               createViewWS();
               inittable = true;
               genericAdd(table, input);
            }
            else throw;
         }
      }

      /// <summary>
      /// Sets every column of input on the rows chosen by tabCondition; blob columns are first
      /// reset to EMPTY_BLOB() and then rewritten by writeBlobs with the same where clause, so the
      /// whole blob is replaced.
      /// </summary>
      public virtual void genericUpdate(string table, Hashtable input, ENOVCondition[] tabCondition)
      {
         if (_trace.isTracing(0))
            _trace.traceText("Called genericUpdate("+table+","+input+","+formatTableToString(tabCondition)+")");
         StringBuffer requete = new StringBuffer("Update ").append(getArgsTable(table)).append(" set ");
         Enumeration l_keys = input.keys();
         for (int i = 0; i < input.size(); i++)
         {
            string l_key = (string)l_keys.nextElement();
            requete.append(i > 0 ? ", " : "").append(getArgs(l_key)).append(" = ").append(marker(input.get(l_key)));
         }
         // An empty tabCondition gives no where clause, so every row of the table is updated.
         string l_where = whereClause(tabCondition);
         execValues(requete.append(l_where).ToString(), input);
         writeBlobs(table, input, l_where);
      }

      public virtual void genericDelete(string table, ENOVCondition[] tabCondition)
      {
         if (_trace.isTracing(0))
            _trace.traceText("Called genericDelete("+table+","+formatTableToString(tabCondition)+")");
         // With no conditions whereClause is empty and every row of the table is deleted; values
         // are quoted literals, not bound.
         ExecRequest("Delete from "+getArgsTable(table)+whereClause(tabCondition));
      }

      // bind marker of a value: a blob goes in empty, then PutBlobIn writes it
      private static string marker(object p_value)
      {
         // EMPTY_BLOB() leaves an empty LOB in the column, which writeBlobs then selects for
         // update and fills.
         return (p_value is sbyte[]) ? "EMPTY_BLOB()" : "?";
      }

      // runs an insert or update with the values of input bound in order, blobs left out
      private void execValues(string sqlrequest, Hashtable input)
      {
         // Markers were written in the same key order; byte arrays have no ? marker, so they are
         // skipped here without taking an index.
         PreparedStatement pstmt = getConnection().prepareStatement(sqlrequest);
         try
         {
            int l_index = 0;
            Enumeration l_keys = input.keys();
            for (int i = 0; i < input.size(); i++)
            {
               object l_value = input.get(l_keys.nextElement());
               // Timestamp is tested before Date because java.sql.Timestamp is a subclass of
               // java.util.Date and would otherwise go to setDate.
               if (l_value is string)
                  pstmt.setString(++l_index, (string)l_value);
               else if (l_value is java.sql.Timestamp)
                  pstmt.setTimestamp(++l_index, (java.sql.Timestamp)l_value);
               else if (l_value is java.util.Date)
                  pstmt.setDate(++l_index, new java.sql.Date(((java.util.Date)l_value).getTime()));
            }
            pstmt.executeUpdate();
         }
         finally
         {
            pstmt.close();
         }
      }

      // writes each blob of input through PutBlobIn, on the rows selected by p_where
      private void writeBlobs(string table, Hashtable input, string p_where)
      {
         Enumeration l_keys = input.keys();
         for (int i = 0; i < input.size(); i++)
         {
            string l_key = (string)l_keys.nextElement();
            if (!(input.get(l_key) is sbyte[]))
               continue;
            // One query per blob column: it selects that column alone, so PutBlobIn finds it at
            // position 1, and "for update" locks the selected rows while they are written.
            Statement statement = getConnection().createStatement();
            try
            {
               ResultSet rs = statement.executeQuery("select "+getArgs(l_key)+" from "+getArgsTable(table)+p_where+" for update");
               // Every selected row gets the same bytes; if no row matches, nothing is written and
               // no error is raised.
               while (rs.next())
                  PutBlobIn(rs, (sbyte[])input.get(l_key));
               rs.close();
            }
            finally
            {
               statement.close();
            }
         }
      }

      // " where NAME OP 'value' and ..." of the conditions
      private string whereClause(ENOVCondition[] tabCondition)
      {
         // Gives " where N = 'x' and M = 'y'" for two conditions and an empty string for none;
         // names and operators go through getArgs only.
         StringBuffer l_where = new StringBuffer();
         for (int i = 0; i < tabCondition.Length; i++)
            l_where.append(i == 0 ? " where " : " and ").append(getArgs(tabCondition[i].getName())).append(' ')
               .append(getArgs(tabCondition[i].getCondition())).append(" '").append(quoteValue(tabCondition[i].getValue())).append("'");
         return l_where.ToString();
      }

      // doubles single quotes so a value stays inside its SQL string literal
      private static string quoteValue(object value)
      {
         // A null value stays null; otherwise a'b becomes a''b.
         if (value == null)
            return null;
         return value.ToString().Replace("'", "''");
      }

      /// <summary>
      /// Writes blobdata through the stream of the blob in column 1 of the current row and closes
      /// the stream even if the write throws; the row comes from writeBlobs' select for update.
      /// </summary>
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

       /// <summary>
       /// Creates the five base tables, then tries each migration step in its own try, ignoring SQL
       /// errors, so it can run on an empty schema or an existing one.
       /// </summary>
       public virtual void createTableWS()
       {
       _trace.traceText("Called createTableWS()");
       string l_DocStr=null;
       string l_WorkspaceStr=null;
       string l_ContainStr=null;
       string l_WSUserStr=null;
       string l_WsHierarchieStr=null;

       // All five CREATE TABLE statements share one try, so the first that fails, for example
       // because its table exists, skips those after it; the quoted column names are uppercase,
       // which matches the unquoted names the queries use.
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
           // WSHIERAR links a father workspace id to a child workspace id; the WSCHILDF and WSUF
           // views join it to WORKSPACE on the child id.
           l_WsHierarchieStr = new StringBuffer()
                 .append("CREATE TABLE ") .append(ODTPREFIX).append("WSHIERAR  (")
                 .append("\"WSFATHERID\" VARCHAR(512) NOT NULL, ")
                 .append("\"WSCHILDID\" VARCHAR(512) NOT NULL )")
                 .ToString();

           // Without a connection nothing can run, so the method returns before the migration
           // steps as well.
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
               // The four drops share one try, so once one column is already gone the later drops
               // are not tried.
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
                // CONTAIN's column is added only if DOCUMENT's add succeeded, since both share one
                // try.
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
               // DOCF is dropped on each call; createViewWS, which genericAdd runs right after,
               // creates it again once tableExists no longer finds it.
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
               // Printed only when DOCMETA is created, that is on a schema where it did not exist
               // yet.
               java.lang.System.@out.println("...tables successfully created");
           }
           catch (SQLException)
           {
           }

           return;
       }

      /// <summary>
      /// Creates each missing view; an existing view is left unchanged. WSCHILDF and WSUF expose
      /// WSFATHERID and WSCHILDID as WFID and WCID, which is why prepareGenericGet renames those
      /// columns for WSCHILDF.
      /// </summary>
      public virtual void createViewWS()
      {
       _trace.traceText("Called createViewWS()");
       // each view's name, then its definition; one that exists is kept
       string[] l_Views = new string[] {
           "WSCHILDF", new StringBuffer()
                 .append("create view ").append(ODTPREFIX).append("wschildf (WFID,WCID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ROOT,SHORT_DESC,LONG_DESC) ")
                 .append("as select WSFATHERID,WSCHILDID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ROOT,SHORT_DESC,LONG_DESC ")
                 .append("from ").append(ODTPREFIX).append("wshierar wsh, ").append(ODTPREFIX).append("workspace ws where wsh.WSCHILDID=ws.wid")
                 .ToString(),
           "DOCF", new StringBuffer()
                 .append("create view ").append(ODTPREFIX).append("docf (WID,DID,DPATH,DNAME,DCHECK,DCREATEUID,DCREATEDATE,DBLOB,MIMETYPE,DOCSIZE,DTIMESTAMP) ")
                 .append("as select contain.WID,contain.DID,DPATH,DNAME,DCHECK,DCREATEUID,DCREATEDATE,DBLOB,MIMETYPE,DOCSIZE, contain.DTIMESTAMP ")
                 .append("from ").append(ODTPREFIX).append("contain contain,").append(ODTPREFIX).append("document doc where contain.did=doc.did")
                 .ToString(),
           "WSUF", new StringBuffer()
                 .append("create view ").append(ODTPREFIX).append("wsuf (WFID,WCID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ISEXPOSED,SHORT_DESC,LONG_DESC) ")
                 .append("as select WSFATHERID,WSCHILDID,WNAME,WOWNERID,WCREATEDATE,ACL,URL,ICONPATH,ISEXPOSED,SHORT_DESC,LONG_DESC ")
                 .append("from ").append(ODTPREFIX).append("wshierar wsh,").append(ODTPREFIX).append("workspace ws where wsh.WSCHILDID=ws.wid")
                 .ToString() };
       // i indexes a name and i + 1 its SQL; an ExecRequest error is not caught here, so it stops
       // the loop and goes to the caller.
       for (int i = 0; i < l_Views.Length; i += 2)
          if (!getConnection().getMetaData().tableExists(ODTPREFIX+l_Views[i]))
             ExecRequest(l_Views[i + 1]);
      }

      /// <summary>
      /// Returns null for a name with no entry in Equivalence, as Hashtable.get does for a missing
      /// key.
      /// </summary>
      private string getArgs(string arg)
      {
         return (string)Equivalence.get(arg);
      }

      private string getArgsTable(string arg)
      {
         // ODTPREFIX goes before every physical name here, and the CREATE statements add it the
         // same way, so both refer to the same objects.
         string s_TabName =(string)EquivalenceTable.get(arg);
         return ODTPREFIX+ s_TabName;
      }

      private string getArgsRetour(string arg)
      {
         // Used for genericGet's row keys, mapping a physical column back to its logical name.
         return (string)EquivalenceRetour.get(arg);
      }
   }
}
