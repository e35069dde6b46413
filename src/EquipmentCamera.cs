/*
 * Places this object at the target's local position plus an offset once at start, keeping only its
 * yaw and roll.
 */
using UnityEngine;

public class EquipmentCamera : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private Vector3 offset;

    private void Start()
    {
        transform.localPosition = target.transform.localPosition + offset;
        transform.localRotation = Quaternion.Euler(new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z));
    }
}
