using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Facebook connect menu. There is no sign-in service here: the menu opens, nothing signs in.
/// </summary>
public class FacebookConnectMenu : SimpleMenu<FacebookConnectMenu>
{
    [SerializeField] Button connectButton;
    [SerializeField] Button closeButton;

    void Start()
    {
        connectButton.onClick.AddListener(() => Debug.Log("Facebook sign-in is not available"));
        closeButton.onClick.AddListener(Hide);
    }
}
