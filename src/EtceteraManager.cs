/*
 * Declares an empty Prime31 AbstractManager subclass that adds no members.
 */
using UnityEngine;
using Prime31;


public class EtceteraManager : AbstractManager
{
	
}
