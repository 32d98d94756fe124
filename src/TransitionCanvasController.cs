/*
 * Plays a transition overlay around a scene change. It waits, loads the scene asynchronously, then
 * triggers the "Finish" animation and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionCanvasController : MonoBehaviour
{
    public Animator TransitionAnimator;

    public void LoadScene(string scene)
    {
        StartCoroutine(LoadSceneAsync(scene));
    }

    IEnumerator LoadSceneAsync(string scene)
    {
        // This delay uses scaled time, so it stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(1.5f);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        FinishLoad();
    }

    public void FinishLoad()
    {
        if (TransitionAnimator == null)
        {
            return;
        }

        TransitionAnimator.SetTrigger("Finish");
        // The two-second delay lets the Finish animation play before the object is removed.
        Destroy(gameObject, 2);
    }
}
