/*
 * Plays one assigned AudioSource per public method, and no method takes arguments. None checks for
 * a missing source, so each source a method uses must be assigned in the inspector.
 */
using UnityEngine;

public class TextAudioController : MonoBehaviour {
	public AudioSource swoosh;
	public AudioSource melody1;
	public AudioSource electricMono;
	public AudioSource melody2;
	public AudioSource swoosh2;
	public AudioSource melody3;
	public AudioSource magicAppears;
	public AudioSource melody4;
	public AudioSource flame;
	public AudioSource magicSparks;
	public AudioSource electricShock;
	public AudioSource melody5;
	public AudioSource magicSpark2;
	public AudioSource straightFlushMelody;
	public AudioSource royalFlushMelody;
	public AudioSource loaded8sMelody;
	public AudioSource winGamePitched;
	public AudioSource electricShockPitched;

	/// <summary>
	/// AudioSource.Play restarts a clip that is already playing instead of layering a second copy.
	/// </summary>
	public void PlaySwoosh(){
		this.swoosh.Play ();
	}
	public void PlayMelody(){
		this.melody1.Play ();
	}
	public void PlayElectricMono(){
		this.electricMono.Play ();
	}
	public void PlayMelody2(){
		this.melody2.Play ();
	}
	public void PlaySwoosh2(){
		this.swoosh2.Play ();
	}
	public void PlayMelody3(){
		this.melody3.Play ();
	}
	public void PlayMagicAppears(){
		this.magicAppears.Play ();
	}
	public void PlayMelody4(){
		this.melody4.Play ();
	}
	public void PlayFlame(){
		this.flame.Play ();
	}
	public void PlayMagicSparks(){
		this.magicSparks.Play ();
	}
	public void PlayElectricShock(){
		this.electricShock.Play ();
	}
	public void PlayMelody5(){
		this.melody5.Play ();
	}
	public void PlayMagicSpark2(){
		this.magicSpark2.Play ();
	}
	public void PlayStraightFlushMelody(){
		this.straightFlushMelody.Play ();
	}
	public void PlayRoyalFlushMelody(){
		this.royalFlushMelody.Play ();
	}
	/// <summary>
	/// Plays loaded8sMelody; callers that bind by method name must use PlayLPoaded8sMelody exactly
	/// as spelled.
	/// </summary>
	public void PlayLPoaded8sMelody(){
		this.loaded8sMelody.Play ();
	}
	public void PlayWinGamePitched(){
		this.winGamePitched.Play ();
	}
	public void PlayElectricShockPitched(){
		this.electricShockPitched.Play ();
	}
}
