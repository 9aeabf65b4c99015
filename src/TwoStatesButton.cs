/*
 * Toggle whose image swaps between two sprites each time its ClickedDownButton fires a mouse-down.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwoStatesButton : MonoBehaviour
{
	public Image TargetImage;
	public bool _isOn;

	public Sprite[] StateSprites = new Sprite[2];

	public bool isOn
	{
		get { return _isOn; }
		set
		{
			_isOn = !_isOn;
			// Convert.ToInt16 maps false to 0 and true to 1, picking the sprite.
			TargetImage.sprite = StateSprites[System.Convert.ToInt16(_isOn)];
		}
	}
	// Use this for initialization
	void Start()
	{
		if (TargetImage == null)
			TargetImage = GetComponent<Image>();
		GetComponent<ClickedDownButton>().MouseDownEvent += () =>
			isOn = !isOn;
	}

}
