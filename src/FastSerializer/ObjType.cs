/*
 * Byte-sized tags for each kind of value, from null and primitives through strings, arrays and a
 * catch-all otherType.
 */
using UnityEngine;
using FastSerializer;

namespace FastSerializer
{
	enum ObjType : byte
	{
		nullType, boolType,
		byteType, uint16Type, uint32Type, uint64Type,
		sbyteType, int16Type, int32Type, int64Type,
		charType, stringType,
		singleType, doubleType, decimalType, dateTimeType,
		byteArrayType, charArrayType, otherType
	}
}
