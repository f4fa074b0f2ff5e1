/*
 * Fills the chapter clue menu on each Show: the single instance opens, takes the chapter title,
 * drops the buttons of any earlier Show, then gets one button per stage whose score data in the
 * given inventory marks its clue found.
 */
using System.Linq;
using Setups.Stages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.MainMenu.Clues
{
    /// <summary>
    /// Lists the clues found in a chapter; pressing one shows its image.
    /// </summary>
    public class ChapterCluesFoundMenu : Menu<ChapterCluesFoundMenu>
    {
        [SerializeField] TextMeshProUGUI titleText;
        [SerializeField] Transform cluesContainer;
        [SerializeField] Button clueButtonPrefab;
        [SerializeField] Button closeButton;

        void Start()
        {
            closeButton.onClick.AddListener(Close);
        }

        public static void Show(Chapter chapter, Inventory inventory)
        {
            Open();
            instance.titleText.text = chapter.title;

            foreach (Transform child in instance.cluesContainer)
            {
                Destroy(child.gameObject);
            }

            // A stage whose clue was found but that has no clue file gets no button.
            var clues = chapter.stages
                .Where(stage => stage.GetScoreData(inventory).clueFound && stage.clueFile != null)
                .Select(stage => stage.clueFile);

            foreach (var clue in clues)
            {
                var button = Instantiate(instance.clueButtonPrefab, instance.cluesContainer, false);
                button.name = clue.name;
                button.GetComponentInChildren<TextMeshProUGUI>().text = clue.title;
                button.GetComponent<Image>().sprite = clue.image;
                // Each button's handler captures its own clue, so pressing it shows that clue's
                // image.
                button.onClick.AddListener(() => ShowImageMenu.Show(clue.image));
            }
        }
    }
}
