/*
 * Relays Unity's three trigger callbacks on this object to events that other scripts subscribe to;
 * a callback with no subscriber does nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// Passes its object's trigger messages on as events.
/// </summary>
public class SensorController : MonoBehaviour
{
    public event Action<Collider> TriggerEnter;
    public event Action<Collider> TriggerStay;
    public event Action<Collider> TriggerExit;

    void OnTriggerEnter(Collider other)
    {
        if (TriggerEnter != null) TriggerEnter(other);
    }

    void OnTriggerStay(Collider other)
    {
        if (TriggerStay != null) TriggerStay(other);
    }

    void OnTriggerExit(Collider other)
    {
        if (TriggerExit != null) TriggerExit(other);
    }
}
