/*
 * Loads a scene by build index asynchronously, swapping the tap-to-start panel for a progress
 * slider that is updated each frame until loading completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Scene : MonoBehaviour
{
    public GameObject startButton;

    public Slider slider;
    public GameObject tabToStartUI;
    public GameObject silderUI;

    public GameObject quit;
    private bool quitBackGrund;

    public void GameStart(int sceneIndex)
    {
        StartCoroutine(StartGame(sceneIndex));
    }
    IEnumerator StartGame(int sceneIndex)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneIndex);
        tabToStartUI.SetActive(false);
        silderUI.SetActive(true);
        while (!operation.isDone)
        {
            // Unity reports load progress only up to 0.9 before activation, so dividing by 0.9
            // lets the slider reach full.
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            slider.value = progress;
            yield return null;
        }
    }
}
