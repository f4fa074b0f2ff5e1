using UnityEngine;

public class TutorialMainMenu : MonoBehaviour
{
    public bool skipMenuTutorial { get; set; }
}
