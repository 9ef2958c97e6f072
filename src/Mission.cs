/*
 * Holds one mission's player start, boss, gangsters and target counts.
 */
using System;
using UnityEngine;

[Serializable]
public class Mission
{
    public Transform playerPosition;
    public GameObject Boss;
    public GameObject[] gangsters;
    public int carsToDestroy, bikesToDestroy, civiliansToKill, gangstersToKill;
}
