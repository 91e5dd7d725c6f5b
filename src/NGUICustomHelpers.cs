using UnityEngine;

public static class NGUICustomHelpers {

	/// <summary>
	/// Adds a copy of the prefab to the UIGrid of a grid holder (holder -> UIScrollView -> UIGrid) and asks the grid
	/// to reposition.
	/// </summary>
	public static GameObject NGUIAddToGrid(GameObject gridObject, GameObject prefab) {
		UIScrollView sv = gridObject.GetComponentInChildren<UIScrollView>();
		UIGrid grid = sv.gameObject.GetComponentInChildren<UIGrid>();

		GameObject newItem = Object.Instantiate(prefab);
		newItem.transform.parent = grid.transform;
		grid.repositionNow = true;

		return newItem;
	}
}
