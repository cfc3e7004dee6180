/*
 * Declares a store that opens a connection, adds, queries, updates and deletes rows of a named
 * table filtered by condition arrays, and creates its tables and views.
 */
using java.util;
using com.quavanex.enovfederationaccess.enovfedeutils;

namespace com.quavanex.enovfederationaccess.enovfdasoap
{
   public interface IFavoritesPersistency
   {
      bool connection();
      void genericAdd(string table, Hashtable input);
      ENOVContainer genericGet(string table, ENOVCondition[] tabCondition, string[] output);
      void genericUpdate(string table, Hashtable input, ENOVCondition[] tabCondition);
      void genericDelete(string table, ENOVCondition[] tabCondition);
      void createTableWS();
      void createViewWS();
   }
}
