// Stand-in for the UniFileBrowser file dialog: a small replacement whose window is answered through the player
// (Pick and Cancel) instead of being drawn.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class UniFileBrowser : MonoBehaviour
{
	public static UniFileBrowser use;

	public Rect defaultFileWindowRect = new Rect(0, 0, 800, 600);
	public bool allowWindowResize = true;
	public bool allowWindowDrag = true;

	public string[] extensions = new string[0];
	public bool folderWindow;
	public Vector2 windowSize;
	Action<string> openCallback;
	Action closeCallback;
	public int originalWidth;
	public int originalHeight;

	void Awake()
	{
		use = this;
	}

	public void SendWindowCloseMessage(Action closeFunction)
	{
		closeCallback = closeFunction;
	}

	public void SetOriginalResolution(int width, int height)
	{
		originalWidth = width;
		originalHeight = height;
	}

	public bool FileWindowOpen()
	{
		return openCallback != null;
	}

	public void SetFileWindowSize(Vector2 size)
	{
		windowSize = size;
	}

	public void SetFileWindowPosition(Vector2 position)
	{
		defaultFileWindowRect.x = position.x;
		defaultFileWindowRect.y = position.y;
	}

	public void SetFileExtensions(string[] fileExtensions)
	{
		extensions = fileExtensions;
	}

	public void OpenFileWindow(Action<string> openFunction)
	{
		folderWindow = false;
		openCallback = openFunction;
	}

	public void OpenFolderWindow(bool showFiles, Action<string> openFunction)
	{
		folderWindow = true;
		openCallback = openFunction;
	}

	/// <summary>
	/// Answers the open window with a path: a file window takes an existing file with one of the set extensions,
	/// a folder window an existing folder. False, with the window left open, when the path does not fit.
	/// </summary>
	public bool Pick(string path)
	{
		bool fits = folderWindow ? Directory.Exists(path)
			: File.Exists(path) && extensions.Any(d => Path.GetExtension(path).TrimStart('.').Equals(d, StringComparison.OrdinalIgnoreCase));
		if (openCallback == null || !fits)
		{
			Debug.Log(openCallback == null ? "No file window is open" : "Not an existing " + (folderWindow ? "folder" : "file of type " + string.Join(", ", extensions)) + ": " + path);
			return false;
		}
		Close(path);
		return true;
	}

	public void Cancel()
	{
		if (openCallback != null)
		{
			Close(folderWindow ? string.Empty : null);
		}
	}

	void Close(string path)
	{
		Action<string> callback = openCallback;
		openCallback = null;
		if (path != null)
		{
			callback(path);
		}
		closeCallback?.Invoke();
	}
}
