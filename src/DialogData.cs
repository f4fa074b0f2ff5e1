/*
 * Asset of localized dialog lines; both the implicit string[] conversion and Stringfy return each
 * line's value, in array order.
 */
using System.Linq;
using Renbevan.LocalizationTool;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Until Dead/Dialog Data")]
public class DialogData : ScriptableObject
{
    public LocalizedString[] dialogs;
    
    public static implicit operator string[](DialogData dialogData)
    {
        return dialogData.dialogs.Select(d => d.value).ToArray();
    }

    public string[] Stringfy()
    {
        return dialogs.Select(d => d.value).ToArray();
    }
}
