/*
 * Publishes the last awakened instance and its Columns transforms through the static Instance.
 */
using UnityEngine;

public class FeedbackManager : MonoBehaviour
{
	public static FeedbackManager Instance;

	public Transform[] Columns;

	void Awake()
	{
		Instance = this;
	}
}
