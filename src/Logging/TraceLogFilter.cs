/*
 * Formats a message with string.Format and writes it to the Trace listeners; placeholders that do
 * not match the arguments throw FormatException.
 */
using System.Diagnostics;

namespace Torrimex.Navsuite.Logging
{
	public class TraceLogFilter
	{
		public static readonly TraceLogFilter Default = new TraceLogFilter();

		public void WriteLine(string format, params object[] args)
		{
			Trace.WriteLine(string.Format(format, args));
		}
	}
}
