/*
 * Sits on the main camera. Once StartFollowing is called it follows the player's car smoothly,
 * keeping the offset the two had at that moment and its own z.
 */
using UnityEngine;

public class Camera2DFollow : MonoBehaviour
{
    [SerializeField] private float damping = 5f;

    private bool isFollowing;
    private Vector3 offset;

    public void StartFollowing()
    {
        Car target = CarFactory.Instance.PlayerCar;
        if (target == null)
        {
            return;
        }

        offset = transform.position - target.transform.position;
        isFollowing = true;
    }

    private void LateUpdate()
    {
        Car target = CarFactory.Instance != null ? CarFactory.Instance.PlayerCar : null;
        if (!isFollowing || target == null)
        {
            return;
        }

        Vector3 desired = target.transform.position + offset;
        desired.z = transform.position.z;
        transform.position = Vector3.Lerp(transform.position, desired, Mathf.Clamp01(damping * Time.deltaTime));
    }
}
