/*
 * Base for car input sources, exposing read-only tilt, slam and first-input flags that subclasses
 * set.
 */
using UnityEngine;

public abstract class CarInputController : MonoBehaviour
{
    protected bool _tilting;
    public bool Tilting { get { return _tilting; } }
    protected bool _slamming;
    public bool Slamming { get { return _slamming; } }

    protected bool _inputOnce;
    public bool InputOnce { get { return _inputOnce; } }
}
