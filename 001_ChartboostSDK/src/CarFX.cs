/*
 * Drives a car's visual effects: wheel trails, a boost particle system, slam lines, grind sparks
 * and an explosion with camera shake. Awake collects the trail renderers under the two wheel
 * anchors, stops the boost particles, and gets a slam-lines system from the shared FX manager,
 * attached to the car's transform. Each frame, Update eases trail lengths up while any boost state
 * is active and down otherwise, and pins the boost effect's world rotation. StartSlamFX and
 * StopSlamFX share the _stopSlamFX flag, which ends the coroutine that keeps the slam lines
 * unrotated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarFX : MonoBehaviour {
	
    private CarController           _car;
    private List<TrailRenderer>     _trails;
    private Transform               _boostFX;
    private ParticleSystem          _grindFX;
    private ParticleSystem          _slamFX;
    private bool                    _stopSlamFX;
    
    #region UNITY

    private void Awake () {
        _car = GetComponent<CarController>();
        _trails = new List<TrailRenderer>();
        // Anchors that are missing or have no TrailRenderer are skipped, so _trails holds zero,
        // one or two entries.
        Transform[] anchors = { transform.Find("Pivot/WheelFront/TrailFX"), transform.Find("Pivot/WheelBack/TrailFX") };
        foreach (Transform anchor in anchors) {
            if (anchor != null) {
                TrailRenderer trail = anchor.GetComponent<TrailRenderer>();
                if (trail != null) {
                    _trails.Add(trail);
                }
            }
        }
        _boostFX = transform.Find("Pivot/BoostFX");
        // Stopping the boost particles here keeps them off until AddBoostFX is called.
        RemoveBoostFX();
        _slamFX = PrefabSingleton<GameSpecialFXManager>.Instance.AddCarSlamLinesFX(_car.transform);
    }

    #endregion

    /// <summary>
    /// SPECIAL FX
    /// </summary>
    public void PlayExplosionFX () {
        PrefabSingleton<GameSpecialFXManager>.Instance.PlayCarExplosionFX(_car.Position);
        PrefabSingleton<CameraGame>.Instance.Shake(2f, 3f);
    }

    /// <summary>
    /// BOOST FX
    /// </summary>
    public void AddBoostFX () {
		if (_boostFX != null) {
	        ParticleSystem ps = _boostFX.GetComponent<ParticleSystem>();
	        if (ps != null) {
	            ps.Play();
	        }
		}
    }

    public void RemoveBoostFX () {
		if (_boostFX != null) {
	        ParticleSystem ps = _boostFX.GetComponent<ParticleSystem>();
	        if (ps != null) {
	            ps.Stop();
	        }
		}
    }

    /// <summary>
    /// GRIND FX
    /// </summary>
    public void PlayGrindFX (Vector3 pos) {
        // Emission depth is forced to 2.5 whatever the contact point's z, and the manager's grind
        // system emits 10 particles there.
        pos.z = 2.5f;
        PrefabSingleton<GameSpecialFXManager>.Instance.EmitFX(PrefabSingleton<GameSpecialFXManager>.Instance._grindFX, pos, 10);
    }

    /// <summary>
    /// SLAM FX
    /// </summary>
    public void StartSlamFX () {
        if (_slamFX != null) {
            _slamFX.Play();
            // The flag is cleared before the coroutine starts so that an earlier StopSlamFX does
            // not end the new loop at once.
            _stopSlamFX = false;
            StartCoroutine(UpdateSlamFXCR());
        }
    }

    private IEnumerator UpdateSlamFXCR () {
        while(!_stopSlamFX) {
            if (_slamFX != null) {
                // Resetting the world rotation every frame keeps the slam lines world-aligned
                // while the car turns.
                _slamFX.transform.rotation = Quaternion.identity;
            }
            yield return null;
        }
    }

    public void StopSlamFX () {
        // The coroutine reads this flag on its next frame and exits.
        _stopSlamFX = true;
        if (_slamFX != null) {
            _slamFX.Stop();
        }
    }

    /// <summary>
    /// Updates.
    /// </summary>
    private void Update () {
        foreach (TrailRenderer trail in _trails) {
            if (trail != null) {
                if (_car.CarBoost.BoostState != BoostState.none) {
                    // The lerp factor is 5 × deltaTime, about 0.083 at 60 fps, so each frame
                    // closes roughly 8% of the gap to 0.2 s. Trails shrink toward zero twice as
                    // fast.
                    trail.time = Mathf.Lerp(trail.time, 0.2f, 5 * Time.deltaTime);
                } else {
                    trail.time = Mathf.Lerp(trail.time, 0, 10 * Time.deltaTime);
                }
            }
        }
		if (_boostFX != null) {
            // A fixed world rotation of -90° about Y, set every frame, means the car's rotation
            // never carries over to the boost effect.
            _boostFX.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
        }
    }
}
