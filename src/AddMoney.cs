/*
 * Button that opens the bank screen for a configured money type and passes the current screen's
 * name. On each enable it hides itself when no screen controller exists and plays its animation
 * clip.
 */
using UnityEngine;

public class AddMoney : MonoBehaviour
{
	[SerializeField]
	private Money.Type type = Money.Type.Premium;

	private UIButton _cachedButton;
	private Animation _animation;

	private void Awake()
	{
		_cachedButton = GetComponent<UIButton>();
		_animation = GetComponent<Animation>();
	}

	private void OnEnable()
	{
		// The Unity object converts to false when no ScreenController instance exists, which
		// deactivates this button.
		gameObject.SetActive(ScreenController.instance);

		bool isVisibleBank = ScreenController.instance && ScreenController.instance.currentScreen == "Bank";
		isVisibleBank = false;
		if (_cachedButton)
		{
			_cachedButton.isEnabled = !isVisibleBank;
		}

		if (_animation)
		{
			if (isVisibleBank)
			{
				_animation.Stop();
			}else if (_animation.clip)
			{
				_animation.Play(_animation.clip.name);
			}
		}
	}

	private void OnClick()
	{
		if (_cachedButton && _cachedButton.isEnabled)
		{
			var currentScreen = ScreenController.instance.current;
            ScreenController.instance.ShowBank(currentScreen.name,type);
		}
	}
}
