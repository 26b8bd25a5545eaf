using UnityEngine;

public class CarScaleParticleVisual : MonoBehaviour {
    private const float _defaultScale = 2;

    #region UNITY

    private void Start () {
        //Get list of renderers on this gameObject and its children
        ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
        // GetComponentsInChildren returns an empty array rather than null.
        if (particleSystems != null) {
            //Setup the right values
            float scale = (transform.Find("Pivot").localScale.x * _defaultScale);
            foreach (ParticleSystem particleSystem in particleSystems) {
                particleSystem.startSize *= scale;
            }
        }
    }

    #endregion
}
