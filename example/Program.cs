/*
 * Command-line entry that either compares two Intel HEX files or lists the data records of one.
 * With two arguments it prints the comparison result; otherwise it parses the first path. A
 * FormatException becomes a message on standard error and exit code 1.
 */
using System;
using System.Collections.Generic;
using Zalretec.IntelHexInterpreter;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// One path prints each data record; two paths print whether the files hold the same data.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                if(args.Length == 2)
                {
                    Console.WriteLine(Core.CompareFiles(args[0], args[1]));
                    return 0;
                }
                HexFile hexFile = Core.InterpretHexFile(args[0]);
                foreach (KeyValuePair<uint, HexLine> pair in hexFile.LinesDictionary)
                {
                    // The address is printed as eight uppercase hex digits, then the bytes as
                    // dash-separated pairs, for example 08000030 02-33-7A.
                    Console.WriteLine(pair.Key.ToString("X8") + " " + BitConverter.ToString(pair.Value.Data));
                }
                return 0;
            }
            catch (FormatException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
