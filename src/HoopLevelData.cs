/*
 * Asset holding the per-level round settings in order; GetLevelData takes a zero-based index, so
 * HoopGameManager passes level minus one.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class HoopLevelData : ScriptableObject
{
	public List<LevelData> levelData;
    
    public LevelData GetLevelData (int level)
    {
        return levelData[level];
    }
}

[System.Serializable]
public class LevelData
{
    public float roundTime;
    public int scorePerShot;
    public int scoreToAdvance;

    public string hoopType;
    public float hoopSpeed;

	public bool hasBonusRound;

    public float singleCoinChance;
    public float coinBundleChance;
    public float prizeChance;
}
