/*
 * Reads Intel HEX text one line at a time. Each line is checksum-checked and parsed into a HexLine
 * whose address includes the current extended base, and data records are collected in a HexFile
 * until the end-of-file record. ExtendedAddress is per-thread state that is reset at the start of
 * each stream parse and set by extended address records, so lines must be handled in file order.
 * CompareFiles parses two files and matches their data records by address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Zalretec.IntelHexInterpreter
{
    public static class Core
    {
        /// <summary>
        /// Base address from the latest extended linear or extended segment address record, added
        /// to each later record's 16-bit offset; one per thread, so parallel calls don't share it.
        /// </summary>
        [ThreadStatic]
        private static uint ExtendedAddress;

        /// <summary>
        /// Takes the first two hex characters of line and shortens line in place. It throws if
        /// fewer than two characters remain or if they are not hex.
        /// </summary>
        private static byte LoadNextByte(ref string line)
        {
            string byteInHex = line.Substring(0, 2);
            line = line.Substring(2);

            return byte.Parse(byteInHex, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Reads fields in record order: count, 16-bit big-endian offset, type, data, checksum. For
        /// example, offset bytes 12 34 with a base of 0x00010000 give address 0x00011234.
        /// </summary>
        private static HexLine ParseHexLine(string line)
        {
            HexLine hl = new HexLine();
            
            line = line.Substring(1);
            hl.ByteCount  = LoadNextByte(ref line);
            hl.Address = ExtendedAddress;
            hl.Address += (uint)LoadNextByte(ref line) << 8;
            hl.Address += LoadNextByte(ref line);
            // The cast is unchecked, so a type byte above 5 becomes an unnamed enum value that no
            // switch case matches.
            hl.RecordType = (DataRecordType)LoadNextByte(ref line);
            hl.Data = new byte[hl.ByteCount];

            for (int i = 0; i < hl.ByteCount; i++)
            {
                hl.Data[i] = LoadNextByte(ref line);
            }
            hl.Checksum = LoadNextByte(ref line);
            
            return hl;
        }

        /// <summary>
        /// Adds every byte after the colon, including the checksum, with byte wraparound, and a
        /// valid record totals zero. For example, ":00000001FF" gives 0x01 + 0xFF = 0x100, which
        /// wraps to 0. A single leftover character is not counted.
        /// </summary>
        private static void CheckLine(string line)
        {
            if(!line.StartsWith(":"))
            {
                throw new FormatException("Line doesn't start with \":\"");
            }
            string lineWorkingOn = line.Substring(1);
            byte checksum = 0;
            while(lineWorkingOn.Length >= 2)
            {
                checksum += LoadNextByte(ref lineWorkingOn);
            }
            if(checksum != 0)
            {
                throw new FormatException("Checkusm error");
            }
        }
        
        public static HexFile InterpretHexFile(string path)
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return InterpretHexFile(fileStream);
            }
        }

        public static HexFile InterpretHexFile(Stream stream)
        {
            // Clears any base left over from an earlier parse on this thread.
            ExtendedAddress = 0;
            HexFile hf = new HexFile();
            StreamReader sr = new StreamReader(stream);
            bool exit = false;
            
            while(exit == false)
            {
                string line = sr.ReadLine();
                // A null line means the stream ended before an end-of-file record.
                if(line == null)
                {
                    throw new FormatException("Missing end-of-file record");
                }

                CheckLine(line);
                HexLine hl = ParseHexLine(line);
                switch(hl.RecordType)
                {
                    case DataRecordType.DataRecord:
                        // Dictionary.Add throws ArgumentException if two data records resolve to
                        // the same address.
                        hf.Add(hl);
                        break;
                    case DataRecordType.EndOfFileRecord:
                        exit = true;
                        break;
                    case DataRecordType.ExtendedSegmentAddressRecord:
                        // Data bytes 10 00 give segment 0x1000, base 0x00010000.
                        ExtendedAddress = ((uint)hl.Data[0]<<12) + ((uint)hl.Data[1]<<4);
                        break;
                    case DataRecordType.ExtendedLinearAddressRecord:
                        // Data bytes 00 01 give base 0x00010000.
                        ExtendedAddress = ((uint)hl.Data[0]<<24) + ((uint)hl.Data[1]<<16);
                        break;
                    // Start address records change no state. StartSegmentAddressRecord has no
                    // case, so it is ignored as well.
                    case DataRecordType.StartLinearAddressRecord:
                        break;
                }
                
                
                
            }

            return hf;
        }

        /// <summary>
        /// Returns true when both files have the same data-record addresses and identical data
        /// bytes at each one; checksums and non-data records are not compared. Equal counts,
        /// together with every key of the first being found in the second, mean the key sets match.
        /// </summary>
        public static bool CompareFiles(string filePath1, string filePath2)
        {
            Dictionary<uint, HexLine> lines1 = InterpretHexFile(filePath1).LinesDictionary;
            Dictionary<uint, HexLine> lines2 = InterpretHexFile(filePath2).LinesDictionary;
            if(lines1.Count != lines2.Count)
            {
                return false;
            }
            foreach (KeyValuePair<uint, HexLine> pair in lines1)
            {
                HexLine other;
                if(!lines2.TryGetValue(pair.Key, out other) || !other.Data.SequenceEqual(pair.Value.Data))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
