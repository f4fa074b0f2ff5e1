/*
 * Loads a scene by build index, replacing the scenes now open.
 */
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    public static void LoadScene(int sceneBuildIndex)
    {
        SceneManager.LoadScene(sceneBuildIndex);
    }
}
