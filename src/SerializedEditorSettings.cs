/*
 * ScriptableObject with four flags that default to true and a static instance field that this
 * class never assigns.
 */
using UnityEngine;

public class SerializedEditorSettings : ScriptableObject {
	public static SerializedEditorSettings instance;
	public bool drawObjectGizmos = true;
	public bool drawPathGizmos = true;
	public bool drawEntryPoints = true;
	public bool drawObjectGuids = true;
}
