/*
 * Spins its transform every frame around world axes at m_value degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_value;
    private void Start()
    {

    }

    private void Update()
    {
        transform.Rotate(m_value * Time.deltaTime, Space.World);
    }
}
