/*
 * A UI element that raises MouseDownEvent on pointer press rather than on release, and only while
 * interactable; the disabled state is shown by tinting TargetImage with a more transparent color.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickedDownButton : MonoBehaviour, IPointerDownHandler
{
    public Image TargetImage;
    public Color32 Normal = new Color32(255, 255, 255, 255);
    public Color32 Disabled = new Color32(255, 255, 255, 70);
    public bool _interactable = true;
    /// <summary>
    /// The property recolors TargetImage; writing the field directly changes no color until the
    /// next Awake.
    /// </summary>
    public bool interactable { get { return _interactable; } set { _interactable = value; if (value) TargetImage.color = Normal; else TargetImage.color = Disabled; } }
    public event UnityAction MouseDownEvent;

    void OnMouseDownEvent()
    {
        if (MouseDownEvent != null)
            MouseDownEvent();
    }

    private void Awake()
    {
        // With no image assigned, it uses the Image on the same object.
        if (TargetImage == null)
        {
            TargetImage = GetComponent<Image>();
            TargetImage.color = Normal;
        }
        if (_interactable)
            TargetImage.color = Normal;
        else
            TargetImage.color = Disabled;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_interactable)
        {
            OnMouseDownEvent();
            Debug.Log("Clicked");
        }
    }
}
