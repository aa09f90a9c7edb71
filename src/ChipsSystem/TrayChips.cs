/*
 * Serializable slot layout: each TrayChips lists the position and rotation of every chip slot at
 * one tray place.
 */
using System;
using UnityEngine;

namespace ChipsSystem
{
    [Serializable]
    public class ChipPos
    {
        public Vector3 Position;

        public Quaternion Rotation;
    }

    [Serializable]
    public class TrayChips
    {
        public ChipPos[] Chips;
    }
}
