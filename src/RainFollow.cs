/*
 * Keeps this object trailing the tagged Player at its starting offset, closing a small part of the
 * gap each late frame.
 */
using UnityEngine;
public class RainFollow : MonoBehaviour
{
	private GameObject player;
	private Vector3 offset;

	void Awake()
	{
		player = GameObject.FindGameObjectWithTag("Player");
	}

	void Start()
	{
		offset = transform.position - player.transform.position;
	}

	void LateUpdate()
	{
		transform.position = Vector3.Lerp(transform.position, player.transform.position + offset, Time.deltaTime * 0.5f);
	}
};
