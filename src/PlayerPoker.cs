/*
 * Abstract poker seat that adds Stake and State to PlayerBase.
 */
using UnityEngine;

public abstract class PlayerPoker : PlayerBase
{
    protected PlayerPoker() { }
    public abstract double Stake { get; set; }
    public abstract string State { get; set; }
}
