/*
 * Generic mutable holder for two values: Pair.New infers the type arguments, and Pair.NewArr
 * returns its params arguments as one array.
 */
namespace evrovel
{
	public static class Pair
	{
		public static Pair<T,U> New<T,U>( T _f, U _s )
		{
			return new Pair<T, U>( _f, _s );
		}
		
		public static Pair<T,U>[] NewArr<T,U>( params Pair<T,U>[] _pairs )
		{
			return _pairs;
		}
	}

	public class Pair<T,U>
	{
		public T first;
		public U second;

		public Pair( T _f, U _s )
		{
			first = _f;
			second = _s;
		}
	}
}
