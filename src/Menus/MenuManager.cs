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
    static MenuManager m_instance;

    readonly List<Menu> menus = new List<Menu>();

    [Inject] DiContainer container;
    [InjectOptional] MenuStateChangedSignal menuStateChanged;

    /// <summary>
    /// The scene's manager; a scene without one gets one, with no container to inject its menus.
    /// </summary>
    public static MenuManager instance => m_instance
        ? m_instance
        : m_instance = FindObjectOfType<MenuManager>() ?? new GameObject("MenuManager").AddComponent<MenuManager>();

    void Awake()
    {
        m_instance = this;
    }

    internal T Create<T>() where T : Menu
    {
        var path = "Prefabs/" + typeof(T).Name;
        var prefab = Resources.Load<T>(path);
        if (!prefab)
        {
            throw new System.InvalidOperationException($"No menu prefab at \"{path}\"");
        }

        return container != null
            ? container.InstantiatePrefab(prefab, Vector3.zero, Quaternion.identity, transform).GetComponent<T>()
            : Instantiate(prefab, transform);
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
