/*
 * Attaches a settable unique ID string to a game object as a component.
 */
using UnityEngine;

public class CardClassUnityHolder : MonoBehaviour {
    public string uniqueID { get; set; }
}
