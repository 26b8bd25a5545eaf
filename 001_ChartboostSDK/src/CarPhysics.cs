/*
 * Provides bumper and tire physic materials. Each is loaded from Resources on its first property
 * read and cached in a field for later reads.
 */
using UnityEngine;

public class CarPhysics : DontDestroyAutoSingleton<CarPhysics> {

    private PhysicMaterial          _bumper;
    private PhysicMaterial          _tire;
    public PhysicMaterial Bumper { 
        get { 
            if (_bumper == null) {
                // If the asset is missing or is not a PhysicMaterial, the field stays null and the
                // load is tried again on the next read.
                _bumper = Resources.Load("BumperPhysicsMaterial") as PhysicMaterial;
            }
            return _bumper; 
        } 
    }
    public PhysicMaterial Tire { 
        get { 
            if (_tire == null) {
                _tire = Resources.Load("TirePhysicsMaterial") as PhysicMaterial;
            }
            return _tire; 
        } 
    }
}
