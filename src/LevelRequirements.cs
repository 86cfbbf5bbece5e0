/*
 * Serializable per-level goal and reward data, where most goal counters start at -1 and the coin
 * target and reward counts use ObscuredInt.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class LevelRequirements
{   
    public int levelValue;
    public int distance =  -1;
    public int jumpTimes = -1;

    public int totalHazardsCleared = -1;
    public int[] hazardsListCleared;

    public int crocsCleared = -1;
    public int bouldersCleared = -1;
    public int bonfiresCleared = -1;

    public  ObscuredInt coinsToCollect = -1;

    public enum ItemToUse { BOOST,SHIELD};
    public int useItemTimes = -1;
    public ItemToUse itemUse;

    public  Reward[] rewards;

    public int coins;
}

[System.Serializable]
public class Reward{
    public enum RewardType { 
        UNLOCK,
        COINS,
        GEM
    }
    public  RewardType type;
    /// <summary>
    /// ObscuredInt rather than plain int, like coinsToCollect above.
    /// </summary>
    public  ObscuredInt count;
}
