/*
 * Registers factories with Host for the menu prefabs and for project-level assets. Most prefabs go
 * through Prefab<T>, which registers under "Prefabs/" plus the type name and calls Build. Build
 * walks T's type chain and asks Make for a value for each serialized reference field that is still
 * null. An optional callback then sets what Make cannot build, such as strings, LocalizedStrings
 * and cross-prefab references. The Resources.Load calls sit inside the factory lambdas, so the
 * assets they load are fetched only when a factory runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using AudioSystem;
using Menus.InGame;
using Menus.MainMenu;
using Menus.MainMenu.Clues;
using MyGames.Menus;
using Renbevan.LocalizationTool;
using Setups.Stages;
using TMPro;
using UnityEngine;
using static SerializedField;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// The menu prefabs ("Prefabs/&lt;TypeName&gt;"), the main menu's parts (ChapterDisplay, StageDisplay,
/// HardcoreStageDisplay, BloodCanvas, MainMenuScene, Ending), BuildInfo, the ending's DialogData and the
/// ProjectContext with its ProjectInstaller. A script's serialized references to engine objects are filled
/// with children named after their fields (sprites and sounds with blank placeholders); the rest is set here.
/// </summary>
static class MenuAssets
{
    /// <summary>
    /// NonPublic is needed to reach private [SerializeField] fields. DeclaredOnly makes each level
    /// of Build's type walk return only its own fields, so no field is visited twice.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    [ModuleInitializer]
    internal static void Register()
    {
        Host.RegisterAsset("BuildInfo", () =>
        {
            var buildInfo = ScriptableObject.CreateInstance<BuildInfo>();
            buildInfo.name = "BuildInfo";
            buildInfo.bundleVersion = "1.0";
            buildInfo.buildDate = new DateTime(2019, 11, 20);
            return buildInfo;
        });
        Host.RegisterAsset("EndingDialog", () =>
        {
            var dialog = ScriptableObject.CreateInstance<DialogData>();
            dialog.name = "EndingDialog";
            dialog.dialogs = new[] { new LocalizedString("Ending/1"), new LocalizedString("Ending/2") };
            return dialog;
        });
        Host.RegisterAsset("ProjectInstaller", () =>
        {
            var installer = ScriptableObject.CreateInstance<ProjectInstaller>();
            installer.name = "ProjectInstaller";
            Set(installer, "allStages", Resources.Load<AllStages>("AllStages"));
            Set(installer, "audioManagerPrefab", Resources.Load<AudioManager>("Prefabs/AudioManager"));
            return installer;
        });
        Host.RegisterAsset("ProjectContext", () =>
        {
            var root = Host.CreatePrefab("ProjectContext");
            // The ProjectContext prefab installs ProjectInstaller, which carries AllStages and the
            // AudioManager prefab.
            root.AddComponent<ProjectContext>().ScriptableObjectInstallers.Add(Resources.Load<ProjectInstaller>("ProjectInstaller"));
            return root;
        });

        Prefab<MainMenu>(menu =>
        {
            Set(menu, "chaptString", new LocalizedString("Generic/chapter"));
            Set(menu, "levelString", new LocalizedString("Generic/level"));
            // The Find calls rely on Build having created children named after these fields. A
            // field that Make cannot fill would leave Find returning null.
            Animate(menu.transform.Find("openDailyRewardButton").gameObject, "", "Normal Disabled");
            BloodCanvas(menu.transform.Find("bloodCanvasGameObject").gameObject);
            Host.CreatePrefab("TutorialMainMenu", menu.transform).AddComponent<TutorialMainMenu>();
        }, "openAccountButton");
        Prefab<StagesMenu>(menu =>
        {
            Set(menu, "chapterDisplayPrefab", Resources.Load<ChapterDisplay>("Prefabs/ChapterDisplay"));
            // The close button child gets a CanvasGroup.
            menu.transform.Find("closeButton").gameObject.AddComponent<CanvasGroup>();
        });
        Prefab<ChapterDisplay>(display =>
        {
            // ChapterDisplay gets the bools hasClue and isOnHardcoreMode and the triggers onEnter
            // and onExit.
            Animate(display.gameObject, "hasClue isOnHardcoreMode", "onEnter onExit");
            Set(display, "stageDisplayPrefab", Resources.Load<StageDisplay>("Prefabs/StageDisplay"));
            Set(display, "hardcoreStageDisplayPrefab", Resources.Load<HardcoreStageDisplay>("Prefabs/HardcoreStageDisplay"));
            // One PaginationShit page per chapter, each built under the paginationTransform child
            // that Build created.
            for (int i = 1; i <= SceneBuildIndexUtil.CHAPTER_COUNT; i++)
            {
                Build<PaginationShit>("page " + i, display.transform.Find("paginationTransform"));
            }
        });
        // Three skull nodes, named "skull 1" to "skull 3".
        Prefab<StageDisplay>(display => Set(display, "skulls", Nodes("skull", 3, display.transform)));
        Prefab<HardcoreStageDisplay>();
        Prefab<StageReportMenu>(menu => Set(menu, "skulls", Nodes("skull", 3, menu.transform)));
        Prefab<SettingsMenu>(menu =>
        {
            // wholeNumbers makes the slider snap to integer values.
            menu.transform.Find("soundOnOffSlider").GetComponent<Slider>().wholeNumbers = true;
            Set(menu, "supportLinkText", "https://example.com/support");
            Set(menu, "privacyLinkText", "https://example.com/privacy");
        });
        Prefab<PremiumPackBannerMenu>();
        Prefab<ShowImageMenu>();
        Prefab<HardcoreLevelCompletedMenu>(menu =>
        {
            // The opening animation plays a sound as each line shows; then it rests.
            var sounds = new[] { "open", "turns", "time" };
            var controller = new AnimatorController(menu.name);
            var opening = controller.AddState("Open", 1.5f);
            // Open lasts 1.5 s and then moves to Idle, which loops on itself.
            opening.next = controller.AddState("Idle");
            opening.next.next = opening.next;
            // The events fire at 0, 0.5 and 1.0 s and call PlaySound with "open", "turns" and
            // "time" in turn.
            opening.events.AddRange(sounds.Select((sound, i) => new AnimationEvent { time = i * 0.5f, functionName = "PlaySound", stringParameter = sound }));
            menu.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            // The audios array is built from the same three names the events pass.
            Set(menu, "audios", sounds.Select(Sound).ToArray());
            Set(menu, "turnsLocalizedString", new LocalizedString("Generic/turns"));
            Set(menu, "timeLocalizedString", new LocalizedString("Generic/time"));
        });
        Prefab<HardcoreOutOfMovesMenu>();
        Prefab<StoreMenu>(menu => Products(menu.transform));
        Prefab<InGameStoreMenu>(menu => Products(menu.transform));
        Prefab<GameoverMenu>();
        Prefab<YourLifeIsOverMenu>();
        Prefab<YourLifeIsOverMainMenu>();
        Prefab<FacebookConnectMenu>();
        Prefab<GameRates>();
        Prefab<LifeProductionMenu>();
        Prefab<DailyRewardMenu>();
        Prefab<DialogMenu>();
        Prefab<YesNoDialogMenu>();
        Prefab<SimpleNotificationMenu>();
        Prefab<HardcoreScoreReportMenu>();
        Prefab<LanguagesMenu>(menu => Set(menu, "languageButtonPrefab", LabelledButton("LanguageButton")));
        Prefab<ChapterCluesFoundMenu>(menu =>
        {
            var clueButton = LabelledButton("ClueButton");
            // A clue button also carries an Image.
            clueButton.gameObject.AddComponent<Image>();
            Set(menu, "clueButtonPrefab", clueButton);
        });

        // A standalone BloodCanvas prefab, set up the same way as MainMenu's child.
        Host.RegisterAsset("Prefabs/BloodCanvas", () => BloodCanvas(Host.CreatePrefab("BloodCanvas")));
        Prefab<MainMenuScene>(scene =>
        {
            var buttons = new List<Button>();
            var pages = Enumerable.Range(0, SceneBuildIndexUtil.CHAPTER_COUNT).Select(p =>
            {
                var page = Host.CreatePrefab("stage list " + (p + 1), scene.transform);
                // There is one page per chapter, and only the first starts active.
                page.SetActive(p == 0);
                for (int l = 0; l < SceneBuildIndexUtil.LEVELS_PER_CHAPTER; l++)
                {
                    // buttons.Count is read before the Add, so numbering runs on across pages. The
                    // first button on page 2 is named "scene " followed by FIRST_STORY_INDEX +
                    // LEVELS_PER_CHAPTER.
                    var button = Host.CreatePrefab("scene " + (buttons.Count + SceneBuildIndexUtil.FIRST_STORY_INDEX), page.transform);
                    button.AddComponent<Image>();
                    buttons.Add(button.AddComponent<Button>());
                }
                return page;
            }).ToArray();
            Set(scene, "scenesAvailableButtons", buttons.ToArray());
            Set(scene, "stagesList", pages);
            var backgrounds = Nodes("background", 3, scene.transform, typeof(Image));
            // Only the first of the three backgrounds is visible, since the other two get alpha 0.
            foreach (var background in backgrounds.Skip(1))
            {
                background.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            }
            Set(scene, "backgrounds", backgrounds);
        });
        Prefab<Ending>(ending =>
        {
            ending.dialog = Resources.Load<DialogData>("EndingDialog");
            // The final text starts hidden.
            ending.finalTextCanvasGroup.alpha = 0;
        });
    }

    /// <summary>
    /// unused lists field names that Build should leave null, and finish runs after Build has
    /// filled the rest.
    /// </summary>
    static void Prefab<T>(Action<T> finish = null, params string[] unused) where T : Component
    {
        Host.RegisterAsset("Prefabs/" + typeof(T).Name, () =>
        {
            // A null parent makes the component's object a root.
            var component = Build<T>(typeof(T).Name, null, unused);
            finish?.Invoke(component);
            return component.gameObject;
        });
    }

    /// <summary>
    /// An object with the component T, whose unset serialized references to engine objects are filled.
    /// </summary>
    static T Build<T>(string name, Transform parent, params string[] unused) where T : Component
    {
        var component = Host.CreatePrefab(name, parent).AddComponent<T>();
        // Walks from T through its base types and stops before MonoBehaviour, so neither
        // MonoBehaviour nor its bases are visited.
        for (var type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(Fields))
            {
                // These follow Unity's serialization rule. A field is skipped if it is
                // [NonSerialized], is non-public without [SerializeField], is listed as unused, or
                // already holds a value.
                if (field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField))) ||
                    unused.Contains(field.Name) || field.GetValue(component) != null)
                {
                    continue;
                }

                var value = Make(field.FieldType, field.Name, component.transform);
                // Make returns null for types it cannot build, and those fields stay unset for the
                // callbacks.
                if (value != null)
                {
                    field.SetValue(component, value);
                }
            }
        }
        return component;
    }

    static object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(Sprite))
            return Sprite.Create(name);
        if (type == typeof(Audio))
            return Sound(name);
        if (type == typeof(AudioGroup))
            return new AudioGroup { name = name, audios = new[] { Sound(name) } };
        // GameObject and component fields get a child named after the field.
        if (type == typeof(GameObject))
            return Host.CreatePrefab(name, parent);
        // Components are built only when their type comes from the same assembly as
        // UnityEngine.Object. A component type from another assembly, such as a UI or TextMeshPro
        // type, gets nothing here.
        if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly)
        {
            var child = Host.CreatePrefab(name, parent);
            // Transform is returned from the child itself, because AddComponent cannot add a
            // Transform.
            return type == typeof(Transform) ? child.transform : child.AddComponent(type);
        }
        return null;
    }

    static Audio Sound(string name)
    {
        // 22050 samples at 44100 Hz make a half-second mono clip.
        return new Audio { name = name, clip = AudioClip.Create(name, 22050, 1, 44100, false) };
    }

    static GameObject[] Nodes(string name, int count, Transform parent, params Type[] components)
    {
        // Numbering starts at 1, and each node gets every listed component.
        return Enumerable.Range(1, count).Select(i =>
        {
            var node = Host.CreatePrefab($"{name} {i}", parent);
            foreach (var component in components)
            {
                node.AddComponent(component);
            }
            return node;
        }).ToArray();
    }

    static Button LabelledButton(string name)
    {
        // The button is a root object, and its TextMeshPro label is its child named "label".
        var button = Host.CreatePrefab(name).AddComponent<Button>();
        Host.CreatePrefab("label", button.transform).AddComponent<TextMeshProUGUI>();
        return button;
    }

    /// <summary>
    /// Two store products: the premium pack and a pack of five lives.
    /// </summary>
    static void Products(Transform parent)
    {
        foreach (var id in new[] { "premium_pack", "lives_5" })
        {
            // Each product object takes its id both as its name and as its productId.
            Set(Build<StoreProduct>(id, parent), "productId", id);
        }
    }

    static GameObject BloodCanvas(GameObject root)
    {
        root.AddComponent<CanvasGroup>();
        root.AddComponent<BloodCanvas>().images = Nodes("blood", 3, root.transform, typeof(Image))
            .Select(node =>
            {
                var image = node.GetComponent<Image>();
                // All three blood images start fully transparent.
                image.color = new Color(1, 1, 1, 0);
                return image;
            }).ToArray();
        return root;
    }

    /// <summary>
    /// An animator whose controller has the given parameters (space-separated) and a state entered on each
    /// trigger, back to Idle when done.
    /// </summary>
    static void Animate(GameObject go, string bools, string triggers)
    {
        var controller = new AnimatorController(go.name);
        // Idle is added first, before the trigger states.
        controller.AddState("Idle");
        // RemoveEmptyEntries turns an empty string into no parameters, which is what MainMenu's
        // call passes for bools.
        foreach (var parameter in bools.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            controller.AddParameter(parameter, AnimatorControllerParameterType.Bool);
        }
        foreach (var trigger in triggers.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            controller.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            // Each trigger state is named after its trigger and can be entered from any state.
            controller.AddTransition(null, controller.AddState(trigger)).When(trigger);
        }
        go.AddComponent<Animator>().runtimeAnimatorController = controller;
    }
}
