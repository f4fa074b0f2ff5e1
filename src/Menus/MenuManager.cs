using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps the open menus of the scene as a stack: creates a menu from its prefab (injected by the scene's
/// container), sends the back key to the top one and calls its MyUpdate each frame, and fires
/// MenuStateChangedSignal when a menu opens or closes.
/// </summary>
public class MenuManager : MonoBehaviour
{
    readonly List<Menu> menus = new List<Menu>();

    [Inject] DiContainer container;
    [InjectOptional] MenuStateChangedSignal menuStateChanged;

    public static MenuManager instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

    internal void Create<T>() where T : Menu
    {
        container.InstantiatePrefab(Resources.Load<T>("Prefabs/" + typeof(T).Name), Vector3.zero, Quaternion.identity, transform);
    }

    internal void OpenMenu(Menu menu)
    {
        menus.Remove(menu);
        menus.Add(menu);
        menuStateChanged?.Fire(menu, true);
    }

    internal void CloseMenu(Menu menu)
    {
        menus.Remove(menu);
        menuStateChanged?.Fire(menu, false);
        menu.RunClose(() => Destroy(menu.gameObject));
    }

    void Update()
    {
        menus.RemoveAll(menu => !menu);
        if (menus.Count == 0)
        {
            return;
        }

        var top = menus[menus.Count - 1];
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            top.OnBackPressed();
        }
        else if (top.isActiveAndEnabled)
        {
            top.MyUpdate();
        }
    }
}
