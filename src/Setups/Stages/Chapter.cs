/*
 * Chapter asset that groups story stages and hardcore stages under a localized title and a
 * thumbnail. The title is stored as a localization key, picked in the inspector from the default
 * language's phase keys. Both title and indexName are looked up again each time they are read.
 */
using System.Linq;
using Renbevan.LocalizationTool;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Setups.Stages
{
    [CreateAssetMenu(menuName = "Stages/Chapter")]
    public class Chapter : ScriptableObject
    {
        [ValueDropdown("GetKeys")] [SerializeField]
        private string m_title;

        public int index;

        [InlineEditor(InlineEditorModes.LargePreview)]
        public Sprite thumbnailImage;
        public Stage[] stages;
        
        public HardcoreStage[] hardcoreStages;

        public string title => LocalizationService.GetString(m_title);

        /// <summary>
        /// index is zero-based: index 0 shows as the localized chapter prefix followed by 1.
        /// </summary>
        public string indexName => $"{LocalizationService.GetString("Generic/chapt")}{index+1}";

        private string[] GetKeys()
        {
            return LocalizationService.instance.defaultLanguage.phases.Select(p => p.key).ToArray();
        }
    }
}
