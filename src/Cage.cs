/*
 * Marks an object with a CAGE_TYPE value set on the component.
 */
using UnityEngine;

public class Cage : MonoBehaviour {

	public CAGE_TYPE type;
}
