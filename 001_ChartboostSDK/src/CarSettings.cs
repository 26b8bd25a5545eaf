using UnityEngine;

public class CarSettings {
    private const float tau = 2.0f * Mathf.PI;
    
    public static CarSetup GetCarSetup (CarProfile carProfile) {
        CarSetup _carSetup = new CarSetup();
        _carSetup._maxSpeed = carProfile.GetMaxSpeed();
        _carSetup._acceleration = carProfile.GetAcceleration();
        // Spin is given in turns. For example, 0.75 becomes about 4.71 rad/s, the CarSetup
        // default.
        _carSetup._tiltVelocityLimit = carProfile.GetSpin() * tau;
        _carSetup._boostExtraFactor = carProfile.GetBoost();
        _carSetup._gasFullAmount = carProfile.GetGas();

        BodyConfig bc = carProfile.GetBodyConfig();
        _carSetup._mass = bc.Mass;

        // Suspension is the same for every profile. Unset fields keep the CarSetup defaults.
        _carSetup._suspensionDistance = 0.18f;
        _carSetup._suspensionSpring = 1000;
        _carSetup._suspensionDamper = 200;
        
        return _carSetup;
    }
}
