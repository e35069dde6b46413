/*
 * Holds three editable gradients for ambient light from above, from the side and from below,
 * marked serializable so they appear as one nested group in the Inspector.
 */
using UnityEngine;
[System.Serializable]
public class SkyAmbient
{
	/// <summary>
	/// Keys mirror around 0.5: darkest before 0.225 and after 0.775, a middle tone at 0.25 and
	/// 0.75, and one constant brighter color from 0.28 to 0.72. Alpha stays 1 across the whole
	/// range.
	/// </summary>
	[Tooltip("Ambient lighting coming from above.")]
	public Gradient SkyColor = new Gradient 
	{ 
		colorKeys = new GradientColorKey[] 
		{
			new GradientColorKey(new Color32(28, 32, 40, 255), 0.225f),
			new GradientColorKey(new Color32(55, 65, 63, 255), 0.25f),
			new GradientColorKey(new Color32(148, 179, 219, 255), 0.28f),
			new GradientColorKey(new Color32(148, 179, 219, 255), 0.72f),
			new GradientColorKey(new Color32(55, 65, 63, 255), 0.75f),
			new GradientColorKey(new Color32(28, 32, 40, 255), 0.775f)
		}, 
		alphaKeys = new GradientAlphaKey[] 
		{
			new GradientAlphaKey(1.0f, 0.0f), 
			new GradientAlphaKey(1.0f, 1.0f) 
		} 
	};
	/// <summary>
	/// Uses the same key times as SkyColor, so the two gradients change over the same spans.
	/// </summary>
	[Tooltip("Ambient lighting coming from side.")]
	public Gradient EquatorColor = new Gradient 
	{ 
		colorKeys = new GradientColorKey[] 
		{
			new GradientColorKey(new Color32(20, 25, 36, 255), 0.225f),
			new GradientColorKey(new Color32(80, 70, 50, 255), 0.25f),
			new GradientColorKey(new Color32(102, 138, 168, 255), 0.28f),
			new GradientColorKey(new Color32(102, 138, 168, 255), 0.72f),
			new GradientColorKey(new Color32(80, 70, 50, 255), 0.75f),
			new GradientColorKey(new Color32(20, 25, 36, 255), 0.775f) 
		}, 
		alphaKeys = new GradientAlphaKey[] 
		{
			new GradientAlphaKey(1.0f, 0.0f), 
			new GradientAlphaKey(1.0f, 1.0f) 
		} 
	};
	/// <summary>
	/// Only four keys here: dark before 0.24 and after 0.76, and flat from 0.27 to 0.73, so its
	/// changes happen over slightly different spans than the other two.
	/// </summary>
	[Tooltip("Ambient lighting coming from below.")]
	public Gradient GroundColor = new Gradient 
	{ 
		colorKeys = new GradientColorKey[] 
		{
			new GradientColorKey(new Color32(20, 20, 20, 255), 0.24f),
			new GradientColorKey(new Color32(51, 51, 51, 255), 0.27f),
			new GradientColorKey(new Color32(51, 51, 51, 255), 0.73f),
			new GradientColorKey(new Color32(20, 20, 20, 255), 0.76f)
		}, 
		alphaKeys = new GradientAlphaKey[] 
		{
			new GradientAlphaKey(1.0f, 0.0f), 
			new GradientAlphaKey(1.0f, 1.0f) 
		} 
	};
};
