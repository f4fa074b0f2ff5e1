/*
 * Shows a one-line message. Show opens the menu before setting the text on the shared instance,
 * and the ok button just closes it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MyGames.Menus
{
    /// <summary>
    /// Shows a message with an ok button.
    /// </summary>
    public class SimpleNotificationMenu : Menu<SimpleNotificationMenu>
    {
        [SerializeField] TextMeshProUGUI messageText;
        [SerializeField] Button okButton;

        void Start()
        {
            okButton.onClick.AddListener(Close);
        }

        public static void Show(string message)
        {
            Open();
            instance.messageText.text = message;
        }
    }
}
