/*
 * Record types numbered 0 to 5 in declaration order, cast directly from each record's type byte.
 */
namespace Zalretec.IntelHexInterpreter
{
    public enum DataRecordType {
        DataRecord,
        EndOfFileRecord,
        ExtendedSegmentAddressRecord,
        StartSegmentAddressRecord,
        ExtendedLinearAddressRecord,
        StartLinearAddressRecord
    }
}
