/*
 * Builds a CarSetup from a car profile by copying speed, acceleration, boost, gas and mass,
 * converting spin to a tilt velocity limit, and fixing the suspension values. Every other field
 * keeps its CarSetup default.
 */
using UnityEngine;

public class CarSettings {
    private const float tau = 2.0f * Mathf.PI;
    
    public static CarSetup GetCarSetup (CarProfile carProfile) {
        CarSetup carSetup = new CarSetup();
        carSetup._maxSpeed = carProfile.GetMaxSpeed();
        carSetup._acceleration = carProfile.GetAcceleration();
        // Multiplying by tau turns revolutions into radians, so a spin of 0.75 gives about 4.71,
        // the same as CarSetup's default.
        carSetup._tiltVelocityLimit = carProfile.GetSpin() * tau;
        carSetup._boostExtraFactor = carProfile.GetBoost();
        carSetup._gasFullAmount = carProfile.GetGas();

        BodyConfig bc = carProfile.GetBodyConfig();
        carSetup._mass = bc.Mass;

        carSetup._suspensionDistance = 0.18f;
        carSetup._suspensionSpring = 1000;
        carSetup._suspensionDamper = 200;
        
        return carSetup;
    }
}
