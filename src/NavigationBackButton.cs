using UnityEngine;
using UnityEngine.UI;

public class NavigationBackButton : MonoBehaviour
{
    Button button;

    void Awake()
    {
        // Adds a listener to the main button attached to this game object
        button = GetComponent<Button>();
		button.onClick.RemoveAllListeners();
        button.onClick.AddListener(SceneNavigation.Pop);

    }

    void Update()
    {
		// Detects if the user hit the back button on Android
        if (Input.GetKeyDown (KeyCode.Escape)) {
			button.onClick.Invoke ();
			button.interactable = false;
			gameObject.SetActive (false);
		}
    }
}
