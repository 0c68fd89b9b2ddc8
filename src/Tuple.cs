/*
 * Supplies small serializable value holders: a table item that carries a comment string, and
 * generic tuples of two, three and four components whose public fields Unity can serialize. The
 * two- and three-component tuples compare and hash by their component values, while the
 * four-component one keeps default reference equality and hashing. The static Tuple class builds
 * the two- and three-component forms with inferred type arguments.
 */
using System;

[System.Serializable]
public class TableItem : TableComment
{
	[UnityEngine.SerializeField]
	public string comment;

	public void SetComment(string comment) { this.comment = comment; }
	public string GetComment() { return this.comment; }
}

[System.Serializable]
public class Tuple<T1, T2>
{
	[UnityEngine.SerializeField]
	public T1 _1;
	[UnityEngine.SerializeField]
	public T2 _2;

	public Tuple()
	{
		_1 = default(T1);
		_2 = default(T2);
	}

	public Tuple(Tuple<T1, T2> src)
	{
		// This is a shallow copy, so reference-type components end up shared between the source
		// and the new tuple.
		_1 = src._1;
		_2 = src._2;
	}

	public Tuple(T1 t1, T2 t2)
	{
		_1 = t1;
		_2 = t2;
	}

	public override int GetHashCode()
	{
		// For example, a second hash of 0x00010002 becomes 0x00020001 before it is XORed with the
		// first.
		int h2 = _2.GetHashCode();
		// The second hash has its 16-bit halves swapped before XOR, so swapped equal values such
		// as (a, b) and (b, a) usually hash differently; a null component throws.
		return _1.GetHashCode() ^ ((h2 & 0xFFFF) << 16 | (int)((h2 & 0xFFFF0000L) >> 16));
	}

	public override bool Equals(object obj)
	{
		var other = obj as Tuple<T1, T2>;
		// The static object.Equals treats two null components as equal, so null components compare
		// without error here even though hashing them throws.
		return other != null && Equals(_1, other._1) && Equals(_2, other._2);
	}

	public override string ToString()
	{
		// A null component throws here as well, because ToString is called on each component
		// directly.
		return "<" + _1.ToString() + "," + _2.ToString() + ">";
	}
}

[System.Serializable]
public class Tuple<T1, T2, T3>
{
	[UnityEngine.SerializeField]
	public T1 _1;
	[UnityEngine.SerializeField]
	public T2 _2;
	[UnityEngine.SerializeField]
	public T3 _3;

	public Tuple()
	{
		_1 = default(T1);
		_2 = default(T2);
		_3 = default(T3);
	}

	public Tuple(Tuple<T1, T2, T3> src)
	{
		_1 = src._1;
		_2 = src._2;
		_3 = src._3;
	}

	public Tuple(T1 t1, T2 t2, T3 t3)
	{
		_1 = t1;
		_2 = t2;
		_3 = t3;
	}

	public override int GetHashCode()
	{
		int h2 = _2.GetHashCode();
		int h3 = _3.GetHashCode();
		// Each component is rotated by a different amount, 16 bits for the second and 12 for the
		// third, so the order of components changes the hash.
		return _1.GetHashCode()
			^ ((h2 & 0xFFFF) << 16 | (int)((h2 & 0xFFFF0000L) >> 16))
			^ ((h3 & 0xFFFFF) << 12 | (int)((h3 & 0xFFF00000L) >> 20));
	}

	public override bool Equals(object obj)
	{
		var other = obj as Tuple<T1, T2, T3>;
		return other != null && Equals(_1, other._1) && Equals(_2, other._2) && Equals(_3, other._3);
	}

	public override string ToString()
	{
		return "<" + _1.ToString() + "," + _2.ToString() + "," + _3.ToString() + ">";
	}
}

[System.Serializable]
public class Tuple<T1, T2, T3, T4>
{
	[UnityEngine.SerializeField]
	public T1 _1;
	[UnityEngine.SerializeField]
	public T2 _2;
	[UnityEngine.SerializeField]
	public T3 _3;
	[UnityEngine.SerializeField]
	public T4 _4;

	public Tuple()
	{
		_1 = default(T1);
		_2 = default(T2);
		_3 = default(T3);
		_4 = default(T4);
	}

	public Tuple(Tuple<T1, T2, T3,T4> src)
	{
		_1 = src._1;
		_2 = src._2;
		_3 = src._3;
		_4 = src._4;
	}

	public Tuple(T1 t1, T2 t2, T3 t3, T4 t4)
	{
		_1 = t1;
		_2 = t2;
		_3 = t3;
		_4 = t4;
	}
}

public static class Tuple
{
	/// <summary>
	/// Type arguments are inferred, so Tuple.Create(1, "a") gives a Tuple&lt;int, string&gt;.
	/// </summary>
	public static Tuple<T1, T2> Create<T1, T2>(T1 t1, T2 t2)
	{
		return new Tuple<T1, T2>(t1, t2);
	}

	public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 t1, T2 t2, T3 t3)
	{
		return new Tuple<T1, T2, T3>(t1, t2, t3);
	}
}
