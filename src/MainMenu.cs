/*
 * Loads scene "S1" asynchronously as soon as it starts, checking once per frame until the load
 * reports progress 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public FadeUI fadeUI;

    void Start()
    {
        StartCoroutine(NextScene());
    }

    private IEnumerator NextScene()
    {
        AsyncOperation gameLevel = SceneManager.LoadSceneAsync("S1");
        
        while (gameLevel.progress < 1.0f)
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
