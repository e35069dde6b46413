/*
 * Serializable container holding a name and a list of Info entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Data {
	public Data () {
	}

	public Data (string name) {
		this.name = name;
	}

	public string name = "default";
	public List<Info> builds = new List<Info>();

	

}
