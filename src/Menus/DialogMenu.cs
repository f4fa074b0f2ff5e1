using TMPro;
using UnityEngine;

/// <summary>
/// Shows a dialog one line at a time; whoever shows it moves it on with Next.
/// </summary>
public class DialogMenu : Menu<DialogMenu>
{
    [SerializeField] TextMeshProUGUI dialogText;

    string[] dialogs;
    int index;

    public static void Show(string[] dialogs)
    {
        Open();
        instance.dialogs = dialogs;
        instance.index = -1;
        instance.Next();
    }

    public static void Hide()
    {
        Close();
    }

    /// <summary>
    /// Shows the next line; false when there is none left.
    /// </summary>
    public bool Next()
    {
        if (index + 1 >= dialogs.Length)
        {
            return false;
        }

        dialogText.text = dialogs[++index];
        return true;
    }
}
