using UnityEngine;

/// <summary>
/// Picks which pattern of a tier the next level plays.
/// </summary>
public class GamePatternManager : MonoBehaviour
{
	public PatternData easyPatternData;
	public PatternData mediumPatternData;
	public PatternData hardPatternData;

	public int PickEasyLevel()
	{
		return Random.Range(0, easyPatternData.allInfo.Length);
	}

	public int PickMediumLevel()
	{
		return Random.Range(0, mediumPatternData.allInfo.Length);
	}

	public int PickHardLevel()
	{
		return Random.Range(0, hardPatternData.allInfo.Length);
	}
}
