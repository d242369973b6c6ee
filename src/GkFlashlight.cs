/*
 * Runs a battery-powered light every frame. A key press toggles it with sounds and particles, and
 * staying on drains the battery. The remaining charge sets the brightness until it reaches zero
 * and the light switches itself off.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GkFlashlight : MonoBehaviour 
{
	public KeyCode onOffKey = KeyCode.F;
	public bool useBattery = true;
	/// <summary>
	/// Seconds a full 100-unit charge lasts: Update subtracts deltaTime * 100 / dechargeRate, so
	/// 300 drains about 0.33 units per second.
	/// </summary>
	public float dechargeRate = 300.0f;
	public float batteryPercentage = 100.0f;
	public float maxBattery = 100.0f;
	public float MaxLightIntensity = 1.5f;
	public AudioClip onSound;
	public AudioClip offSound;
	public ParticleSystem lightDust;
	public ParticleSystem otherParticles;

	bool on = true;
	Light lightSource;

	float timer;

	/// <summary>
	/// Values above maxBattery are allowed here; Update clamps them on its next frame.
	/// </summary>
	public void Recharge(float amount)
    {
        if (!on)
        {
            on = true;
            audio.PlayOneShot(onSound);

        }

        batteryPercentage += amount;
    }

	void Awake () 
	{
		lightSource = GetComponent<Light>();
	}
			
	void Update (){
		
		timer += Time.deltaTime;
		
		// timer gives a 0.2 second gap between toggles; a dechargeRate of zero or less blocks
		// toggling entirely.
		if (Input.GetKeyDown(onOffKey) && timer >= 0.2f){
			if (dechargeRate > 0.0f){
				on = !on;
				if(on){
					audio.PlayOneShot(onSound);
					if(lightDust){
						lightDust.Play();
					}
					if(otherParticles){
						otherParticles.Play();
					}
					on = true;
				}else{
					audio.PlayOneShot(offSound);
					if(lightDust){
						lightDust.Stop();
					}
					if(otherParticles){
						otherParticles.Stop();
					}
					on = false;
				}
				timer = 0.0f;
			}
		}
		
		if (on){
			lightSource.enabled = true;
			if (useBattery)
            {
				batteryPercentage -= Time.deltaTime * (100.0f / dechargeRate);
			}
		}else{
			lightSource.enabled = false;
		}
		
		batteryPercentage = Mathf.Clamp(batteryPercentage, 0.0f, maxBattery);
		
		if (useBattery){
			if (batteryPercentage == 0.0f){
				if(on){
					audio.PlayOneShot(offSound);
				}
				
				on = false;
				
				timer = 0.0f;
				if(lightDust){
					lightDust.Stop();
				}
				if(otherParticles != null){
					otherParticles.Stop();
				}
				lightSource.intensity = MaxLightIntensity;
				lightSource.enabled = false;
			}else{
				// Brightness scales with charge out of 100, so 50 gives 0.75 with the default 1.5;
				// with useBattery off, intensity is never set here.
				lightSource.intensity = MaxLightIntensity * (batteryPercentage / 100.0f);
			}
		}
	}
}
