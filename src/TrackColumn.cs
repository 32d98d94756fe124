/*
 * Maps one track column to a keyboard key and to pointer presses, forwarding its index to the pads
 * manager unless input is locked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TrackColumn : MonoBehaviour, IPointerDownHandler
{
    [Range(0, 3)]
    public int index;

    public KeyCode keyCode;

    void Update()
    {

        if (Input.GetKeyDown(keyCode))
        {   
            Press();
        }
    }
    public void Press()
    {   
        if(!LevelController.Instance.IsInputLocked)
        {
            PadsManager.Instance.OnPressColumn(index);
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        Press();
    }
}
