// Stand-in for the Visual J# class library (vjslib), which no registry serves:
// only the members that the back ends call.
namespace java.util
{
	public class Hashtable
	{
		private readonly System.Collections.Generic.Dictionary<object, object> map = new System.Collections.Generic.Dictionary<object, object>();

		public object get(object key) => map.TryGetValue(key, out object value) ? value : null;

		/// <summary>
		/// A null value is stored here and read back as null by get, unlike java.util.Hashtable,
		/// which throws NullPointerException for a null value.
		/// </summary>
		public void put(object key, object value) => map[key] = value;

		public Enumeration keys() => new Enumeration(map.Keys.GetEnumerator());

		public int size() => map.Count;
	}

	public class Enumeration
	{
		private readonly System.Collections.IEnumerator items;

		public Enumeration(System.Collections.IEnumerator items) => this.items = items;

		public object nextElement()
		{
			items.MoveNext();
			return items.Current;
		}
	}

	public class Date
	{
		private readonly long time;

		public Date(long time) => this.time = time;

		public long getTime() => time;
	}
}

namespace java.sql
{
	public class SQLException : System.Exception
	{
		private readonly string state;
		private readonly int code;

		public SQLException(string reason, string state, int code) : base(reason)
		{
			this.state = state;
			this.code = code;
		}

		public string getSQLState() => state;

		public int getErrorCode() => code;

		public void printStackTrace() => System.Console.Error.WriteLine(this);
	}

	public class Timestamp : java.util.Date
	{
		public Timestamp(long time) : base(time) { }
	}

	public class Date : java.util.Date
	{
		public Date(long time) : base(time) { }
	}
}

namespace java.io
{
	public abstract class InputStream
	{
		public abstract int available();

		public abstract int read(sbyte[] b);
	}

	public class ByteArrayInputStream : InputStream
	{
		private readonly sbyte[] buf;
		private int pos;

		public ByteArrayInputStream(sbyte[] buf) => this.buf = buf;

		public override int available() => buf.Length - pos;

		/// <summary>
		/// At end of stream this returns 0, unlike java.io.InputStream, whose read(byte[]) returns
		/// -1 there when b is not empty.
		/// </summary>
		public override int read(sbyte[] b)
		{
			int n = System.Math.Min(b.Length, available());
			System.Array.Copy(buf, pos, b, 0, n);
			pos += n;
			return n;
		}
	}

	public abstract class OutputStream
	{
		public abstract void write(sbyte[] b);

		public virtual void close() { }
	}

	public class PrintStream
	{
		public void println(string x) => System.Console.WriteLine(x);
	}
}

namespace java.lang
{
	public static class System
	{
		public static readonly java.io.PrintStream @out = new java.io.PrintStream();
	}

	public class StringBuffer
	{
		private readonly global::System.Text.StringBuilder buf;

		public StringBuffer() : this("") { }

		public StringBuffer(string s) => buf = new global::System.Text.StringBuilder(s);

		public StringBuffer append(string s)
		{
			buf.Append(s);
			return this;
		}

		public StringBuffer append(char c)
		{
			buf.Append(c);
			return this;
		}

		public override string ToString() => buf.ToString();
	}
}

namespace com.ms.vjsharp.lang
{
	public static class StringImpl
	{
		public static sbyte[] getBytes(string s) => System.Array.ConvertAll(System.Text.Encoding.UTF8.GetBytes(s), b => (sbyte)b);
	}
}
