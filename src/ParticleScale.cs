/*
 * Grows or shrinks a particle system's start size and speed by a fraction, fetching and caching
 * the ParticleSystem on first use.
 */
using UnityEngine;

public class ParticleScale : MonoBehaviour {

	private ParticleSystem _particle;
	public float scaleStep = 0.1f;

	public void UpdateScale(float mod){
		if(particle == null)
			return;

		particle.startSize = particle.startSize + particle.startSize * mod;
		particle.startSpeed = particle.startSpeed + particle.startSpeed * mod;
	}

	public void ReduceScale(float mod){
		if(particle == null)
			return;
		
		// Not the inverse of UpdateScale: with mod 0.1, size 2 goes to 2.2 and then back to 1.98.
		particle.startSize = particle.startSize - particle.startSize * mod;
		particle.startSpeed = particle.startSpeed - particle.startSpeed * mod;
	}

	public ParticleSystem particle {
		get {
			if(_particle == null){
				_particle = GetComponent<ParticleSystem>();
			}
			return _particle;
		}
	}

}
