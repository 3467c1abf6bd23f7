/*
 * Spins the object about its Z axis at rotateSpeed degrees per second, starting from a random
 * angle between zero and rotateSpeed times randomFactor.
 */
using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
    void Awake()
    {
        atAngle = Random.Range(0, rotateSpeed * randomFactor);
    }

    public float rotateSpeed = 360;
    public float randomFactor;

    private float atAngle;
    // Update is called once per frame
    void Update()
    {
        atAngle += rotateSpeed * Time.deltaTime;
        transform.rotation = Quaternion.AngleAxis(atAngle, Vector3.forward);
    }
}
