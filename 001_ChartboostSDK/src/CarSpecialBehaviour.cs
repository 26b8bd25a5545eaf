/*
 * An empty abstract MonoBehaviour that serves as the base for car special behaviours.
 */
using UnityEngine;

public abstract class CarSpecialBehaviour : MonoBehaviour {
}
