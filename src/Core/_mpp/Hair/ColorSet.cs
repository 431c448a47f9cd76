/*
 * Asset holding an array of colors, creatable from Unity's Create menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class ColorSet: ScriptableObject {
    public Color[] Colors;
}
