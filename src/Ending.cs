using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

public class Ending : MonoBehaviour
{

    public DialogData dialog;

    [Space]
    public VideoPlayer videoPlayer;
    public CanvasGroup finalTextCanvasGroup;

    /// <summary>
    /// Fixed timeline: waits 10 s, shows the dialog, holds each line 5 s, waits 20 s, fades the
    /// final text in and out, then loads the main menu.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(10f);

        DialogMenu.Show(dialog);
        var dialogMenu = DialogMenu.instance;

        // Do-while shows the first line for 5 s before Next is asked; the loop ends when Next
        // returns false.
        do
        {
            yield return new WaitForSeconds(5);
        } while (dialogMenu.Next());
        
        DialogMenu.Hide();

        yield return new WaitForSeconds(20f);

        yield return finalTextCanvasGroup.DOFade(1f, 1f).WaitForCompletion();

        yield return new WaitForSeconds(4f);
        
        yield return finalTextCanvasGroup.DOFade(0f, 3f).WaitForCompletion();
        
        SceneLoader.LoadScene(Services.QuitToMainMenuService.MAIN_MENU_BUILD_INDEX);
    }
}
