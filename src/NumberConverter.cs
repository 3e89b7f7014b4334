/*
 * Converts a boxed number to another numeric type at run time, returning null when the pair of
 * types has no converter or the value does not fit the target. The static constructor builds a
 * flat list of converters, each tying a source TypeCode and a target TypeCode to a function, and
 * then groups them by source TypeCode into a dictionary. Convert looks up the input's TypeCode in
 * that dictionary and scans its list for the first entry whose target matches. Only Int64 and
 * Double have converters as sources, so boxed values of any other type give null. IsNumeric is a
 * separate type check that does not consult the tables.
 */
using System;
using System.Collections.Generic;

public static class NumberConverter
{
	/// <summary>
	/// Every converter in declaration order; it is only read to build the grouped table.
	/// </summary>
	private static List<Converter> converters;
	/// <summary>
	/// The same converters grouped by source TypeCode, each list keeping declaration order.
	/// </summary>
	private static Dictionary< TypeCode, List<Converter> > optimizedConverters;
	
	private delegate object ConverterFunc( object input );
	
	/// <summary>
	/// Pairs a source and a target TypeCode with the function that does the work; the function gets
	/// the boxed input and returns a boxed result or null.
	/// </summary>
	private class Converter
	{
		public TypeCode fromTypeCode;
		public TypeCode toTypeCode;

		private ConverterFunc converterFunc;
		
		public Converter( TypeCode fromTypeCode, TypeCode toTypeCode, ConverterFunc func )
		{
			this.fromTypeCode = fromTypeCode;
			this.toTypeCode = toTypeCode;
			converterFunc = func;
		}
		
		public object Convert( object input )
		{
			return converterFunc( input );
		}
	}
	
	static NumberConverter()
	{
		// Identity entries come first, so a same-type request returns the input object itself.
		// IntDownConverter entries check the range before converting, and the Int64-to-UInt64
		// entry returns null for negatives. For example, boxed Int64 300 to Byte is compared
		// against 0..255 and gives null, while 200 gives a boxed Byte 200. Double values are
		// checked before rounding: 255.7 to Byte fails the check, and 255.4 passes and is rounded
		// by System.Convert to 255.
		converters = new List<Converter>
		{
			// fromTypeCode,		toTypeCode,				func
			new Converter( TypeCode.Int64, 		TypeCode.Int64,		(input) => input ),
			new Converter( TypeCode.Double,		TypeCode.Double,	(input) => input ),
			
			IntDownConverter<Int64>( TypeCode.Int64, 	TypeCode.Int32, 	Int32.MinValue, Int32.MaxValue, 	(input) => System.Convert.ToInt32( (Int64)input ) ),
			IntDownConverter<Int64>( TypeCode.Int64, 	TypeCode.UInt32, 	UInt32.MinValue, UInt32.MaxValue, 	(input) => System.Convert.ToUInt32( (Int64)input ) ),
			IntDownConverter<Int64>( TypeCode.Int64, 	TypeCode.Int16, 	Int16.MinValue, Int16.MaxValue, 	(input) => System.Convert.ToInt16( (Int64)input ) ),
			IntDownConverter<Int64>( TypeCode.Int64, 	TypeCode.UInt16, 	UInt16.MinValue, UInt16.MaxValue, 	(input) => System.Convert.ToUInt16( (Int64)input ) ),
			IntDownConverter<Int64>( TypeCode.Int64, 	TypeCode.SByte, 	SByte.MinValue, SByte.MaxValue, 	(input) => System.Convert.ToSByte( (Int64)input ) ),
			IntDownConverter<Int64>( TypeCode.Int64, 	TypeCode.Byte, 		Byte.MinValue, Byte.MaxValue, 		(input) => System.Convert.ToByte( (Int64)input ) ),
			new Converter(    TypeCode.Int64, 	TypeCode.UInt64,									(input) => ( (Int64)input < 0 ? null : (object)System.Convert.ToUInt64( (Int64)input ) ) ),
			new Converter(    TypeCode.Int64, 	TypeCode.Single, 									(input) => System.Convert.ToSingle( (Int64)input ) ),
			new Converter(    TypeCode.Int64, 	TypeCode.Double, 									(input) => System.Convert.ToDouble( (Int64)input ) ),
			
			IntDownConverter<Double>( TypeCode.Double,	TypeCode.Int64, 	Int64.MinValue, Int64.MaxValue, 	(input) => System.Convert.ToInt64( (Double)input ) ),
			IntDownConverter<Double>( TypeCode.Double, 	TypeCode.UInt64,	UInt64.MinValue, UInt64.MaxValue, 	(input) => System.Convert.ToUInt64( (Double)input ) ),
			IntDownConverter<Double>( TypeCode.Double, 	TypeCode.Int32, 	Int32.MinValue, Int32.MaxValue, 	(input) => System.Convert.ToInt32( (Double)input ) ),
			IntDownConverter<Double>( TypeCode.Double, 	TypeCode.UInt32, 	UInt32.MinValue, UInt32.MaxValue, 	(input) => System.Convert.ToUInt32( (Double)input ) ),
			IntDownConverter<Double>( TypeCode.Double, 	TypeCode.Int16, 	Int16.MinValue, Int16.MaxValue, 	(input) => System.Convert.ToInt16( (Double)input ) ),
			IntDownConverter<Double>( TypeCode.Double, 	TypeCode.UInt16, 	UInt16.MinValue, UInt16.MaxValue, 	(input) => System.Convert.ToUInt16( (Double)input ) ),
			IntDownConverter<Double>( TypeCode.Double, 	TypeCode.SByte, 	SByte.MinValue, SByte.MaxValue, 	(input) => System.Convert.ToSByte( (Double)input ) ),
			IntDownConverter<Double>( TypeCode.Double, 	TypeCode.Byte, 		Byte.MinValue, Byte.MaxValue, 		(input) => System.Convert.ToByte( (Double)input ) ),
			
			new Converter(    TypeCode.Double, 	TypeCode.Single, 									(input) => System.Convert.ToSingle( (Double)input ) )
		};
		
		// A list is created the first time a source code appears, and each converter is appended
		// in order, so an earlier entry for the same pair is the one Convert finds.
		optimizedConverters = new Dictionary< TypeCode, List<Converter> >();
		foreach ( Converter conv in converters )
		{
			List<Converter> optimizedConvertersForTypeCode;
			if ( !optimizedConverters.TryGetValue( conv.fromTypeCode, out optimizedConvertersForTypeCode ) )
			{
				optimizedConvertersForTypeCode = new List<Converter>();
				optimizedConverters[ conv.fromTypeCode ] = optimizedConvertersForTypeCode;
			}
			
			optimizedConvertersForTypeCode.Add( conv );
		}
	}
	
	/// <summary>
	/// Adds a range check done in the source type T. The caller's min and max are widened to T, the
	/// boxed input is unboxed to T, and null is returned when the input lies below min or above
	/// max. The unboxing relies on Convert choosing only converters whose fromTypeCode matches the
	/// input's TypeCode.
	/// </summary>
	private static Converter IntDownConverter<T>( TypeCode fromTypeCode, TypeCode toTypeCode, T min, T max, ConverterFunc func ) where T : IComparable
	{
		return new Converter(
			fromTypeCode,
			toTypeCode,
			(input) => {
				T checkVal = (T)input;
				if ( checkVal.CompareTo( min ) < 0 || checkVal.CompareTo( max ) > 0 )
				{
					return null;
				}
				return func( input );
			}
		);
	}
	
	// returns null if there is no converter for the types or the value is out of range
	public static object Convert( object input, Type toType )
	{
		// A null input has no type to look up, so it gives null like any unsupported case.
		if ( input == null )
		{
			return null;
		}
		
		// This is the runtime type's code, so a boxed Int32 gets TypeCode.Int32 and finds no list.
		TypeCode fromTypeCode = Type.GetTypeCode( input.GetType() );
		List<Converter> matchingConverters;
		if ( !optimizedConverters.TryGetValue( fromTypeCode, out matchingConverters ) )
		{
			return null;
		}
		
		// A linear scan over ten entries per source; a target with no entry, such as Double to
		// Decimal, falls through to null.
		TypeCode toTypeCode = Type.GetTypeCode( toType );
		for ( int i = 0; i < matchingConverters.Count; i++ )
		{
			Converter conv = matchingConverters[i];
			if ( conv.toTypeCode == toTypeCode )
			{
				return conv.Convert( input );
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Gives true for the eight integer codes plus Single and Double; Decimal, Char and Boolean
	/// give false. It accepts types such as Int32 that Convert takes no input from.
	/// </summary>
	public static bool IsNumeric( Type type )
	{
		TypeCode typeCode = Type.GetTypeCode( type );

		switch( typeCode )
		{
		case TypeCode.SByte:
		case TypeCode.Byte:
		case TypeCode.Int32:
		case TypeCode.UInt32:
		case TypeCode.Int16:
		case TypeCode.UInt16:
		case TypeCode.Int64:
		case TypeCode.UInt64:
		case TypeCode.Single:
		case TypeCode.Double:
			return true;
		default:
			return false;
		}
	}
}
