using System.Collections.Generic;

public static class BrinerexAdLibUtil
{
	/// <summary>
	/// The network waterfall. With round robin the order starts just after the last network used:
	/// [A, B, C] with last B gives [C, A, B]. An empty or unknown last network, or no round robin,
	/// keeps the configured order. A new list is returned either way.
	/// </summary>
	public static List<string> GetOrder( List<string> order, bool roundRobin, string lastNetwork )
	{
		var ret = new List<string>();
		int lastIndex = roundRobin ? order.IndexOf( lastNetwork ) : -1;

		for( int lp = lastIndex + 1; lp < order.Count; lp++ )
		{
			ret.Add( order[ lp ] );
		}
		for( int lp = 0; lp <= lastIndex; lp++ )
		{
			ret.Add( order[ lp ] );
		}

		return ret;
	}
}
