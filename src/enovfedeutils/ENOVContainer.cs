using System.Collections.Generic;
using java.util;

namespace com.quavanex.enovfederationaccess.enovfedeutils
{
	// the rows that genericGet returns, one Hashtable a row
	public class ENOVContainer
	{
		private readonly List<Hashtable> rows = new List<Hashtable>();

		public void add(Hashtable row) => rows.Add(row);

		public int size() => rows.Count;

		public Hashtable get(int i) => rows[i];
	}
}
