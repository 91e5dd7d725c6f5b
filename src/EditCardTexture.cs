using UnityEngine;
using System.IO;

/// <summary>
/// Lets the user pick a custom picture for the card in the editor. customTextureSelected tells the save that the
/// picture shown is a new one; it is cleared whenever the editor is shown.
/// </summary>
public class EditCardTexture : MonoBehaviour {

	public CustomGameHolder customGameHolder;
	public UITexture picture;
	public bool customTextureSelected;

	void OnEnable() {
		customTextureSelected = false;
	}

	/// <summary>
	/// The picture button: opens the file window with its default png, jpg and jpeg filter.
	/// </summary>
	public void selectCustomTexture() {
		customGameHolder.openFileBrowser(onTextureSelected);
	}

	void onTextureSelected(string selectedFile) {
		Texture2D texture = new Texture2D(2, 2);
		if (texture.LoadImage(File.ReadAllBytes(selectedFile))) {
			picture.mainTexture = texture;
			customTextureSelected = true;
		}
	}
}
