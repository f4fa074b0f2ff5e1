/*
 * Asset that holds every chapter of the stage list as an array.
 */
using UnityEngine;

namespace Setups.Stages
{
    [CreateAssetMenu(menuName = "Stages/All Stages")]
    public class AllStages : ScriptableObject
    {
        public Chapter[] chapters;
    }
}
