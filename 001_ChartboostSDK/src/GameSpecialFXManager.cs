using UnityEngine;

/// <summary>
/// The run's particle effects: grind sparks, explosions, slam lines and the effects of broken
/// props, played where they happen.
/// </summary>
public class GameSpecialFXManager : PrefabSingleton<GameSpecialFXManager>
{
	public ParticleSystem _grindFX;
	public ParticleSystem _carExplosionFX;
	public ParticleSystem _mineExplosionFX;

	protected override void OnAwake()
	{
		_grindFX = _grindFX ?? CreateFX("GrindFX");
		_carExplosionFX = _carExplosionFX ?? CreateFX("CarExplosionFX");
		_mineExplosionFX = _mineExplosionFX ?? CreateFX("MineExplosionFX");
	}

	private ParticleSystem CreateFX(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		ps.playOnAwake = false;
		ps.loop = false;
		ps.Stop();
		return ps;
	}

	public void EmitFX(ParticleSystem fx, Vector3 position, int count)
	{
		fx.transform.position = position;
		fx.Emit(count);
	}

	public void PlayFX(Transform fxPrefab, Vector3 position)
	{
		Transform fx = Instantiate(fxPrefab, position, Quaternion.identity);
		Destroy(fx.gameObject, 2f);
	}

	public void PlayCarExplosionFX(Vector3 position)
	{
		EmitFX(_carExplosionFX, position, 30);
	}

	public void PlayMineExplosionFX(Vector3 position)
	{
		EmitFX(_mineExplosionFX, position, 30);
	}

	/// <summary>
	/// Speed lines that follow the car; they play only while it slams.
	/// </summary>
	public ParticleSystem AddCarSlamLinesFX(Transform car)
	{
		ParticleSystem ps = CreateFX("SlamLinesFX");
		ps.transform.parent = car;
		ps.transform.localPosition = Vector3.zero;
		return ps;
	}
}
