/*
 * HexLine holds one parsed record. HexFile keeps data records in a dictionary keyed by absolute
 * start address, so records are looked up by address and two records can't share one.
 */
using System.Collections.Generic;

namespace Zalretec.IntelHexInterpreter
{
    public struct HexLine
    {
        /// <summary>
        /// Includes the extended linear or segment base.
        /// </summary>
        public uint Address { get; set; }
        public byte ByteCount { get; set; }
        public DataRecordType RecordType { get; set; }
        public byte[] Data { get; set; }
        public byte Checksum { get; set; }
    }
    
    public class HexFile
    {
        public Dictionary<uint, HexLine> LinesDictionary;

        public HexFile()
        {
            LinesDictionary = new Dictionary<uint, HexLine>();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the address is already present.
        /// </summary>
        public void Add(HexLine line)
        {
            LinesDictionary.Add(line.Address, line);
        }
    }
}
