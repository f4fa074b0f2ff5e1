using UnityEngine;

/// <summary>
/// A clue hidden in a story level, shown in the chapter's clue menu once found.
/// </summary>
[CreateAssetMenu(menuName = "Stages/Clue File")]
public class ClueFile : ScriptableObject
{
    public string title;
    public Sprite image;
}
