/*
 * When Start runs, puts the renderer of this object's particle system on the sorting layer named
 * by layerName, which sets its draw order.
 */
using UnityEngine;

/// <summary>
/// Force Particles To Layer.
/// </summary>
public class ForceParticlesToLayer : MonoBehaviour
{
	public string layerName = "Player";
	
	public void Start()
	{
		ParticleSystem ps = (gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem);
		Renderer r = ps.GetComponent<Renderer>();
		r.sortingLayerName = layerName;
	}
}
