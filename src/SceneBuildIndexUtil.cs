using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Maps build indexes to chapter and level: story levels are 3 to 34 and hardcore levels 35 to 66,
/// eight levels to a chapter, four chapters. Indexes outside both ranges clamp to the nearest chapter.
/// </summary>
public static class SceneBuildIndexUtil
{
    public const int FIRST_STORY_INDEX = 3;
    public const int FIRST_HARDCORE_INDEX = 35;
    public const int LAST_HARDCORE_INDEX = 66;
    public const int LEVELS_PER_CHAPTER = 8;
    public const int CHAPTER_COUNT = 4;

    public struct SceneBuildIndex
    {
        public int chapterIndex;
        public int levelIndex;

        public override string ToString() => $"chapter {chapterIndex} level {levelIndex}";
    }

    public static SceneBuildIndex Evaluate(int sceneBuildIndex)
    {
        var first = sceneBuildIndex >= FIRST_HARDCORE_INDEX && sceneBuildIndex <= LAST_HARDCORE_INDEX
            ? FIRST_HARDCORE_INDEX
            : FIRST_STORY_INDEX;
        var local = sceneBuildIndex - first;

        return new SceneBuildIndex
        {
            chapterIndex = Math.Clamp(local / LEVELS_PER_CHAPTER, 0, CHAPTER_COUNT - 1),
            levelIndex = Math.Clamp(local % LEVELS_PER_CHAPTER, 0, LEVELS_PER_CHAPTER - 1)
        };
    }

    public static int GetChapterIndex(int sceneBuildIndex) => Evaluate(sceneBuildIndex).chapterIndex;

    public static SceneBuildIndex Current() => Evaluate(SceneManager.GetActiveScene().buildIndex);
}
