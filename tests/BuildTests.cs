using NUnit.Framework;

/// <summary>
/// The simple parts with a rule: scene index mapping.
/// </summary>
public class BuildTests
{
    [TestCase(11, 1, 0)]
    [TestCase(66, 3, 7)]
    public void SceneBuildIndexUtil_SplitsStoryAndHardcoreIndexes(int buildIndex, int chapter, int level)
    {
        var index = SceneBuildIndexUtil.Evaluate(buildIndex);

        Assert.AreEqual(chapter, index.chapterIndex);
        Assert.AreEqual(level, index.levelIndex);
        Assert.AreEqual(chapter, SceneBuildIndexUtil.GetChapterIndex(buildIndex));
    }
}
