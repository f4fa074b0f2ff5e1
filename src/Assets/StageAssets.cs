/*
 * Builds the scene build list and the AllStages asset in memory as soon as the module loads.
 * Register sets the build list, then registers a factory for AllStages that calls Chapter once per
 * chapter. Chapter creates the chapter, its story stages with their clue files, and its hardcore
 * stages, each a fresh named ScriptableObject from Asset. Stage build indexes come from
 * SceneBuildIndexUtil, so the order of names in the build list must keep each scene at the index
 * those constants compute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Setups.Stages;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SceneBuildIndexUtil;

/// <summary>
/// The scene build list and AllStages: four chapters of eight story stages (each with its clue) and eight
/// hardcore stages (each with its challenge), at the build indexes SceneBuildIndexUtil maps.
/// </summary>
static class StageAssets
{
    /// <summary>
    /// Indexed by the chapter number c from 0, so it needs an entry for each of CHAPTER_COUNT
    /// chapters or Chapter throws.
    /// </summary>
    static readonly string[] chapterTitleKeys = { "Chapter/home", "Chapter/industry", "Chapter/road", "Chapter/hospital" };

    [ModuleInitializer]
    internal static void Register()
    {
        var scenes = new List<string> { "Splash", "load screen", "Main Menu" };
        scenes.AddRange(Levels("Chapter"));
        scenes.AddRange(Levels("Hardcore"));
        scenes.AddRange(new[] { "Scene Select", "Tutorial", "Ending" });
        SceneManager.SetBuildList(scenes.ToArray());

        Host.RegisterAsset("AllStages", () =>
        {
            var allStages = Asset<AllStages>("AllStages");
            allStages.chapters = Enumerable.Range(0, CHAPTER_COUNT).Select(Chapter).ToArray();
            return allStages;
        });
    }

    static IEnumerable<string> Levels(string mode)
    {
        // i / LEVELS_PER_CHAPTER picks the chapter and the remainder picks the level, both counted
        // from 1, so i = LEVELS_PER_CHAPTER + 1 gives "Chapter 2-2".
        return Enumerable.Range(0, CHAPTER_COUNT * LEVELS_PER_CHAPTER)
            .Select(i => $"{mode} {i / LEVELS_PER_CHAPTER + 1}-{i % LEVELS_PER_CHAPTER + 1}");
    }

    static Chapter Chapter(int c)
    {
        var chapter = Asset<Chapter>($"Chapter {c + 1}");
        chapter.index = c;
        chapter.thumbnailImage = Sprite.Create(chapter.name);
        SerializedField.Set(chapter, "m_title", chapterTitleKeys[c]);

        chapter.stages = Enumerable.Range(0, LEVELS_PER_CHAPTER).Select(l =>
        {
            var stage = Asset<Stage>($"Stage {c + 1}-{l + 1}");
            // For c = 1, l = 2 ("Stage 2-3") this is FIRST_STORY_INDEX + LEVELS_PER_CHAPTER + 2.
            stage.buildIndex = FIRST_STORY_INDEX + c * LEVELS_PER_CHAPTER + l;
            stage.clueFile = Asset<ClueFile>($"Clue {c + 1}-{l + 1}");
            stage.clueFile.title = stage.clueFile.name;
            stage.clueFile.image = Sprite.Create(stage.clueFile.name);
            return stage;
        }).ToArray();

        chapter.hardcoreStages = Enumerable.Range(0, LEVELS_PER_CHAPTER).Select(l =>
        {
            var stage = Asset<HardcoreStage>($"Hardcore {c + 1}-{l + 1}");
            stage.buildIndex = FIRST_HARDCORE_INDEX + c * LEVELS_PER_CHAPTER + l;
            // Resources.Load returns null when no such asset exists, which leaves challengeData
            // null.
            stage.challengeData = Resources.Load<HardcoreChallengeData>($"HardcoreChallenge {c + 1}-{l + 1}");
            return stage;
        }).ToArray();

        return chapter;
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }
}
