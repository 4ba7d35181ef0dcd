/*
 * Holds the data for one completion entry, and reports exceptions by writing a numeric code and
 * the exception message to standard error.
 */
using System;

namespace devstd
{
    /// <summary>One completion item: its description, the text to insert and its image.</summary>
    public class INTELIDATA
    {
        public string Description;
        public string target;
        public int index;

        public INTELIDATA(string Description, string target, string ns, int index, Type type, object tag)
        {
            this.Description = Description;
            this.target = target;
            this.index = index;
        }
    }

    public static class Log
    {
        public static void CallExceptionOccurd(Exception e, int code)
        {
            // Each report is one line, such as "3: message", with no stack trace.
            Console.Error.WriteLine(code + ": " + e.Message);
        }
    }
}
