/*
 * A serializable pair of colours for normal and selected states.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class StateColour
{
    [SerializeField]
    public Color normal;

    [SerializeField]
    public Color selected;
}
