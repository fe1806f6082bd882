/*
 * Starts the game through Manager on pointer press and hides the start screen's settings panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StartButton : MonoBehaviour, IPointerDownHandler {

    public void OnPointerDown(PointerEventData eventData)
    {
        Manager._Manager.StartButtonFunction();
        Manager._Manager.transform.Find("StartPanel/SetPanel").gameObject.SetActive(false);
    }
}
