/*
 * Serializable entry storing a name, position and rotation arrays, and generic values.
 */
using System;
using UnityEngine;

[Serializable]
public class Info {
	public string name;
	public float[] position;
	public float[] rotation;
	public float someFloat;
	public bool someBool;
	public int someInt;
	public string someStr;
	
}
