/*
 * Records one hardcore level result: build index, moves, time and two bonus flags. Time is kept as
 * float seconds in a serialized field and exposed as a TimeSpan, so Unity can store it, at float
 * precision. Merge combines two results for the same level field by field and keeps the better
 * value of each.
 */
using System;
using UnityEngine;

namespace HardcoreMode
{
    [Serializable]
    public struct HardcoreScoreData
    {
        public int levelBuildIndex;
        public int movesCounter;
        [SerializeField]
        float m_time;
        public bool gotTimeBonus;
        public bool gotMoveCounterBonus;

        public HardcoreScoreData(int levelBuildIndex, int movesCounter, TimeSpan time)
            : this()
        {
            this.levelBuildIndex = levelBuildIndex;
            this.movesCounter = movesCounter;
            this.time = time;
        }

        public TimeSpan time
        {
            get => TimeSpan.FromSeconds(m_time);
            set => m_time = (float)value.TotalSeconds;
        }

        public static HardcoreScoreData Merge(HardcoreScoreData a, HardcoreScoreData b)
        {
            HardcoreScoreData mergedData = new HardcoreScoreData();

            // The first build index above zero wins. Index 0 counts as invalid, so if both are 0
            // only an error is logged and the merged index stays 0.
            if (a.levelBuildIndex > 0)
            {
                mergedData.levelBuildIndex = a.levelBuildIndex;
            }
            else if (b.levelBuildIndex > 0)
            {
                mergedData.levelBuildIndex = b.levelBuildIndex;
            }
            else
            {
                Debug.LogError($"Impossivel definir \"levelBuildIndex\" ao resultado do merge, já que ambos \"a\"({a.levelBuildIndex}) e \"b\"({b.levelBuildIndex}) tem valores invalidos");
            }

            float minTime = Mathf.Min(a.m_time, b.m_time);
            float maxTime = Mathf.Max(a.m_time, b.m_time);
            // The smaller time is kept unless it is negative, e.g. 30 and 45 keep 30, while 30 and
            // -5 keep 30 because -5 is below zero.
            mergedData.m_time = (minTime >= 0) ? minTime : maxTime;

            // The fewer moves wins, and a bonus earned in either result stays earned.
            mergedData.movesCounter = Mathf.Min(a.movesCounter, b.movesCounter);
            mergedData.gotTimeBonus = a.gotTimeBonus || b.gotTimeBonus;
            mergedData.gotMoveCounterBonus = a.gotMoveCounterBonus || b.gotMoveCounterBonus;

            return mergedData;
        }

        public override string ToString()
        {
            return $"levelBuildIndex: {levelBuildIndex}, movesCounter: {movesCounter}, time: {time}";
        }
    }
}
