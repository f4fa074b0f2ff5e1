using UnityEngine;

/// <summary>
/// The main menu's tutorial; skipMenuTutorial lets the story button go to the stages even before the
/// mechanics tutorial is done.
/// </summary>
public class TutorialMainMenu : MonoBehaviour
{
    [SerializeField] bool m_skipMenuTutorial;

    public bool skipMenuTutorial => m_skipMenuTutorial;
}
