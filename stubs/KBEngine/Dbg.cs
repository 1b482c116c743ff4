// Stand-in for the KBEngine client plugin: its debug log (Dbg), printing to standard output.
using System;

namespace KBEngine
{
	public class Dbg
	{
		public static void INFO_MSG(object s)
		{
			Console.WriteLine(s);
		}
	}
}
