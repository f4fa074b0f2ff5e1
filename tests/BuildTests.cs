using System;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using Services;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The simple parts with a rule: scene index mapping, quitting to the menu, language switching.
/// </summary>
public class BuildTests
{
    [TestCase(3, 0, 0)]
    [TestCase(10, 0, 7)]
    [TestCase(11, 1, 0)]
    [TestCase(34, 3, 7)]
    [TestCase(35, 0, 0)]
    [TestCase(43, 1, 0)]
    [TestCase(66, 3, 7)]
    public void SceneBuildIndexUtil_SplitsStoryAndHardcoreIndexes(int buildIndex, int chapter, int level)
    {
        var index = SceneBuildIndexUtil.Evaluate(buildIndex);

        Assert.AreEqual(chapter, index.chapterIndex);
        Assert.AreEqual(level, index.levelIndex);
        Assert.AreEqual(chapter, SceneBuildIndexUtil.GetChapterIndex(buildIndex));
    }

    [Test]
    public void QuitToMainMenuService_LoadsMainMenuAndRemembersWhereFrom()
    {
        var before = SceneManager.GetActiveScene().buildIndex;
        var service = new QuitToMainMenuService();

        service.Quit(QuitReason.Continue, GameMode.Hardcore, 42);

        Assert.AreEqual(2, SceneManager.GetActiveScene().buildIndex);
        Assert.AreEqual(QuitReason.Continue, service.lastQuitReason);
        Assert.AreEqual(GameMode.Hardcore, service.lastGameMode);
        Assert.AreEqual(42, service.lastBuildIndex);
        SceneManager.LoadScene(before);
    }

    [Test]
    public void LocalizationService_SetCurrentLanguage_RaisesEventAndStringsFollow()
    {
        var service = LocalizationService.instance;
        var portuguese = Array.Find(service.languages, l => l.code == "pt");
        var level = new LocalizedString("Generic/level");
        Language raised = null;
        Action<Language> onChange = language => raised = language;
        service.OnCurrentLanguageChange += onChange;
        try
        {
            Assert.AreEqual("Level", level.ToString());

            service.SetCurrentLanguage(portuguese);

            Assert.AreSame(portuguese, raised);
            Assert.AreEqual("Fase", level.value);
            Assert.AreEqual("no/such key", LocalizationService.GetString("no/such key"));
        }
        finally
        {
            service.OnCurrentLanguageChange -= onChange;
            service.SetCurrentLanguage(service.defaultLanguage);
        }
    }
}
