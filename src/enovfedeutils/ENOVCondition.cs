namespace com.quavanex.enovfederationaccess.enovfedeutils
{
	// one condition of a query: a logical column name, a condition name ("=", "LIKE", ...) and a value
	public class ENOVCondition
	{
		private readonly string name;
		private readonly string condition;
		private readonly string value;

		public ENOVCondition(string name, string condition, string value)
		{
			this.name = name;
			this.condition = condition;
			this.value = value;
		}

		public string getName() => name;

		public string getCondition() => condition;

		public string getValue() => value;
	}
}
