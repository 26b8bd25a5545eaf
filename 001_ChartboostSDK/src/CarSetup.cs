/*
 * Holds a car's tuning values for mass, gas, tilt, speed, boost factors, suspension, slam force
 * and magnet reach. CarSettings.GetCarSetup overwrites some of them from a profile. The three
 * suspension fields have no initializer and stay zero unless they are set.
 */
using UnityEngine;

public class CarSetup {
    private const float tau = 2.0f * Mathf.PI;
    
    public float _mass = 200;
    public float _angularDrag = 0.25f;
    public float _gasFullAmount = 30;
    public float _boostExtraFactor = 2.0f;
    
    /// <summary>
    /// This is 1.5 turns expressed in radians, about 9.42.
    /// </summary>
    public float _tiltAcceleration = tau * 1.5f;
    public float _tiltOppositeBoost = 2.5f; // factor on top of acceleration
    public float _tiltAutoForwardAmplitude = -0.175f; // radians
    /// <summary>
    /// 0.75 turns, about 4.71 radians.
    /// </summary>
    public float _tiltVelocityLimit = tau * 0.75f; // radians
    
    public float _maxSpeed = 40; // units per second
    public float _acceleration = 4; // units per second per second

    public float _boostMaxSpeedFactor = 1.5f;
    public float _boostAccelerationFactor = 1.5f;
    public float _megaBoostMaxSpeedFactor = 2.0f;
    public float _megaBoostAccelerationFactor = 2.0f;
    
    public float _suspensionDistance;
    public float _suspensionSpring;
    public float _suspensionDamper;

    public float _slamForce = -1.5f;

    public float _magnetReach = 5f;
}
