// Stand-in for the NGUI user-interface library: the widgets the scripts read and write, as plain components.
// Nothing is drawn; the player shows their state.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
}

public class UISprite : MonoBehaviour
{
	public string spriteName = string.Empty;
}

public class UIButton : MonoBehaviour
{
	public string hoverSprite;
	public string normalSprite;
	public string pressedSprite;
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	string mValue = string.Empty;

	/// <summary>
	/// Setting the value, as typing does, shows it on the label.
	/// </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? string.Empty;
			UpdateLabel();
		}
	}

	public void UpdateLabel()
	{
		if (label != null)
		{
			label.text = mValue;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

public class UIScrollView : MonoBehaviour
{
	public void UpdatePosition()
	{
	}

	public void UpdateScrollbars()
	{
	}
}

/// <summary>
/// Lays its children out in one column, cellHeight apart, on the frame after repositionNow is set.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
	public float cellHeight = 100f;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			int row = 0;
			foreach (Transform child in transform)
			{
				if (child.gameObject.activeSelf)
				{
					child.localPosition = new Vector3(0f, -cellHeight * row++, 0f);
				}
			}
		}
	}
}

/// <summary>
/// The camera's input handler: while it is disabled the player takes no clicks.
/// </summary>
public class UICamera : MonoBehaviour
{
}

public static class NGUITools
{
	/// <summary>
	/// Takes the object out of its parent at once, then destroys it.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj is GameObject go)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}
}

public static class RealTime
{
	public static float deltaTime => Time.deltaTime;
}
