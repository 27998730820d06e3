/*
 * Declares a MonoBehaviour with Start and Update hooks for Unity to call.
 */
using UnityEngine;

public class nextscene : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
