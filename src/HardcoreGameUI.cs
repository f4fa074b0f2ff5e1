/*
 * Holds the HUD texts that the hardcore installer exposes by id.
 */
using UnityEngine;

public class HardcoreGameUI : MonoBehaviour
{
    public TMPro.TextMeshProUGUI moveCounterText;
    public TMPro.TextMeshProUGUI timerText;
}
