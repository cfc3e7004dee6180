// Stand-in for the maker's framework com.quavanex.catjsystem, which can't be had: settings,
// traces and base64, only the members that the back ends call.
using System;
using System.Collections.Generic;
using System.IO;

namespace com.quavanex.catjsystem
{
	// key=value lines of a settings file
	public class CATSetting
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public CATSetting(string path)
		{
			foreach (string line in File.ReadAllLines(path))
			{
				int i = line.IndexOf('=');
				if (i > 0)
					values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
			}
		}

		public string getValue(string key) => values.TryGetValue(key, out string value) ? value : null;
	}
}

namespace com.quavanex.catjsystem.catjsymonitor
{
	public interface CATIMonitor
	{
		bool isTracing(int level);

		void traceText(string text);
	}

	// traces to standard error while the environment variable CATTRACE is set
	public class CATMonitor : CATIMonitor
	{
		private readonly string name;

		internal CATMonitor(string name) => this.name = name;

		public static CATIMonitor getMonitor(Type type) => new CATMonitor(type.FullName);

		public bool isTracing(int level) => Environment.GetEnvironmentVariable("CATTRACE") != null;

		public void traceText(string text)
		{
			if (isTracing(0))
				Console.Error.WriteLine(name + ": " + text);
		}
	}

	public static class CATTraceServices
	{
		public static CATIMonitor getTrace(string name) => new CATMonitor(name);
	}
}

namespace com.quavanex.catjsystem.catjsysso
{
	public static class CATBase64Utils
	{
		public static string encode(sbyte[] data) => Convert.ToBase64String(Array.ConvertAll(data, b => (byte)b));

		public static sbyte[] decode(string text) => Array.ConvertAll(Convert.FromBase64String(text), b => (sbyte)b);
	}
}
