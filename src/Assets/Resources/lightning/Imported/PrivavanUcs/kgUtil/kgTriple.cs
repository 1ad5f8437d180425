/*
 * Three-field counterpart of Pair: kgTriple.New infers the type arguments, and kgTriple.NewArr
 * returns its arguments as an array.
 */
namespace evrovel
{
	/// <summary>
	/// Triple
	/// </summary>
	public static class kgTriple
	{
		public static kgTriple<T,U,V> New<T,U,V>( T _f, U _s, V _t )
		{
			return new kgTriple<T,U,V>( _f, _s, _t );
		}
		
		/// <summary>
		/// Returns the params array itself, or the caller's own array when one is passed directly.
		/// </summary>
		public static kgTriple<T,U,V>[] NewArr<T,U,V>( params kgTriple<T,U,V>[] _pairs )
		{
			return _pairs;
		}
	}

	public class kgTriple<T,U,V>
	{
		public T first;
		public U second;
		public V third;

		public kgTriple( T _f, U _s, V _t )
		{
			first = _f;
			second = _s;
			third = _t;
		}
	}
}
