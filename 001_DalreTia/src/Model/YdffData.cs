using System;
using System.Linq;
using System.Windows;

namespace DalreTia.Model
{
    public struct YdffStartSection
    {
        public string ydffSignature;
        public ushort ydffVersion;
        /// <summary>
        /// The byte counts noted here give the size of each field in the file, not in memory.
        /// </summary>
        public string unitFamily; // 8 bytes
        public string unitName; // 16 bytes
        public double FwVersion; // 16 bytes
        public string serialNo; // 16 bytes
        /// <summary>
        /// Unix time, in seconds since 1970.
        /// </summary>
        public Int64 startTime; // 8 bytes - seconds since 1970
        public string reserved; // 48 bytes
        public ushort chkSum; // 2 bytes
    };

    // offset from start if needed: 
    // hdr[74+(index * 20)] - marker mnemonic
    // hdr[78+(index * 20)] - section length
    // hdr[82+(index * 20)] - data pointer
    struct YdffHeaderItem
    {
        /// <summary>
        /// Each header item takes 20 bytes in the file: 2 for the marker, 17 for the name, and 4
        /// for the size, minus the padding noted.
        /// </summary>
        public ushort marker; // ushort 2 byte ea.
        public string name; // char* 16 bytes + null term, len + data = 17 bytes.
        public uint dataSize; // int 4 bytes
                              // padding 1 bytes
    };
}
