/*
 * Scene changes. Fade loads the scene at once through SceneManager, and TilesTransition hands it
 * to the first TransitionController found.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
	public static void Fade(string scene)
	{
		SceneManager.LoadScene(scene);
	}

	public static void TilesTransition(string scene)
	{
		Object.FindObjectOfType<TransitionController>().LoadScene(scene);
	}
}
