using System;
using UnityEngine;

/// <summary>
/// The line patterns of one tier. Each pattern lists its grid points in the order they are traced.
/// </summary>
public class PatternData : ScriptableObject
{
	public Pattern[] allInfo;
}

[Serializable]
public class Pattern
{
	public int howManyPoints;
	public point[] patternInfo;
}

[Serializable]
public class point
{
	public int x;
	public int y;
}
