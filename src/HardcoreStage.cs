/*
 * Hardcore-mode stage asset, keyed by scene build index. It finds the player's saved score in an
 * Inventory by matching build index, and counts the stage as completed whenever any score record
 * exists.
 */
using Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Stage/HardcoreMode")]
public class HardcoreStage : ScriptableObject
{
    [ValueDropdown("StageToBuildIndex")]
    public int buildIndex;

    [AssetList]
    public HardcoreChallengeData challengeData;

    /// <summary>
    /// Returns an empty list, so the inspector dropdown offers no entries.
    /// </summary>
    private static ValueDropdownList<int> StageToBuildIndex()
    {
        var dropdown = new ValueDropdownList<int>();

        return dropdown;
    }

    public HardcoreMode.HardcoreScoreData? GetScoreData(Inventory inventory)
    {
        var index = inventory.hardcoreStageData.FindIndex(data => data.levelBuildIndex == buildIndex);
        
        // No record for this build index gives null, which IsCompleted reads as not completed.
        if (index <= -1)
            return null;
        
        return inventory.hardcoreStageData[index];
    }

    public bool IsCompleted(Inventory inventory)
    {
        return GetScoreData(inventory).HasValue;
    }
}
