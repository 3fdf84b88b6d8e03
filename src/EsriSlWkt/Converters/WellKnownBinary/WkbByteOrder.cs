/*
 * Byte order flag stored as one byte: Xdr is 0, Ndr is 1.
 */
namespace EsriSlWkt.Converters.WellKnownBinary
{
    public enum WkbByteOrder : byte
    {
        Xdr = 0,
        Ndr
    }
}
