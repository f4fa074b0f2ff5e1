/*
 * Asks a question and hands the player's yes or no to the callback passed to Show. Show opens the
 * menu first and then sets the text and callback on the shared instance, and Answer closes the
 * menu before invoking the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks a yes/no question; the back key answers no.
/// </summary>
public class YesNoDialogMenu : Menu<YesNoDialogMenu>
{
    [SerializeField] TextMeshProUGUI messageText;
    [SerializeField] Button yesButton;
    [SerializeField] Button noButton;

    Action<bool> onAnswer;

    void Start()
    {
        yesButton.onClick.AddListener(() => Answer(true));
        noButton.onClick.AddListener(() => Answer(false));
    }

    public static void Show(string message, Action<bool> onAnswer)
    {
        Open();
        instance.messageText.text = message;
        instance.onAnswer = onAnswer;
    }

    public override void OnBackPressed()
    {
        Answer(false);
    }

    void Answer(bool value)
    {
        Close();
        onAnswer?.Invoke(value);
    }
}
