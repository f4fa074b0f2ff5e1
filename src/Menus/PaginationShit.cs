using UnityEngine;

/// <summary>
/// A page dot; its on indicator shows while it is the current page.
/// </summary>
public class PaginationShit : MonoBehaviour
{
    [SerializeField] GameObject onIndicator;

    public bool isOn
    {
        get => onIndicator.activeSelf;
        set => onIndicator.SetActive(value);
    }
}
