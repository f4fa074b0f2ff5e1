/*
 * Story-mode stage asset, identified by scene build index, together with its clue file. It finds
 * this stage's record in Inventory.stageData by build index. With no record it returns
 * StageScoreData.GetEmpty(buildIndex), so IsCompleted reads finished from that fallback instead of
 * failing.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Setups.Stages
{
    [CreateAssetMenu(menuName = "Stage/HistoryMode")]
    public class Stage : ScriptableObject
    {
        [ValueDropdown("StageToBuildIndex")]
        public int buildIndex;

        public ClueFile clueFile;
    
        public bool IsCompleted(Inventory inventory)
        {
            var data = GetScoreData(inventory);
            return data.finished;
        }

        public StageScoreData GetScoreData(Inventory inventory)
        {
            // The first matching record wins if several share a build index.
            var index = Array.FindIndex(inventory.stageData, data => data.levelIndex == buildIndex);
            if(index >= 0)
                return inventory.stageData[index];

            return StageScoreData.GetEmpty(buildIndex);
        }

        /// <summary>
        /// Returns an empty list, so the inspector dropdown offers no entries.
        /// </summary>
        private static ValueDropdownList<int> StageToBuildIndex()
        {
            var dropdown = new ValueDropdownList<int>();

            return dropdown;
        }
    }
}
