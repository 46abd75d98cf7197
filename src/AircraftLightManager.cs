/*
 * Drives an aircraft's exterior lights. InitializeLights sizes, colors and layers the sprites and
 * Unity lights from an AircraftModel, then starts two endless coroutines, one for the strobes and
 * one for the beacon. ConfigureLightsForActivity maps the aircraft's current action to on/off
 * calls for each light group. The coroutines poll the shared activate, strobeIsStarted and
 * beaconIsStarted flags, so the StartStop methods mostly flip flags and leave the flashing to the
 * coroutines. Landing and taxi lights are switched directly, and they light up only when the
 * LightController reports that outside lights should be on.
 */
using System.Collections;
using UnityEngine;

public class AircraftLightManager : MonoBehaviour {
	public SpriteRenderer beaconLight;
	public SpriteRenderer[] strobes;
	public Light[] landingLights;
	public Light taxiLight;
	public SpriteRenderer portNavLight;
	public SpriteRenderer starNavLight;

	/// <summary>
	/// Read by the coroutines at the start of each cycle and written only by StartStopStrobe and
	/// StartStopBeacon.
	/// </summary>
	bool strobeIsStarted;
	bool beaconIsStarted;
	float strobeInterval;
	float beaconInterval;
	public bool useDoubleFlashOnStrobe;
	public bool useSetSizesForNavLights;
	/// <summary>
	/// Master switch: once HideLights sets it false, neither coroutine starts a flash, even if a
	/// start flag is still true.
	/// </summary>
	bool activate;

	public void InitializeLights(AircraftModel am) {
		activate = true;
		// Drawn once per aircraft and reused for every flash cycle of that aircraft.
		strobeInterval = Utils.RandomRangeF(0.08f, 0.12f);
		beaconInterval = Utils.RandomRangeF(0.08f, 0.12f);

		for(int i = 0; i < landingLights.Length; i++) {
			landingLights[i].range = am.landingLightRange;
			landingLights[i].spotAngle = 100f;
			landingLights[i].intensity = 8f;
			// Clears the HeatHaze layer bit from the culling mask, so these lights do not affect
			// objects on that layer.
			landingLights[i].cullingMask &= ~(1 << LayerMask.NameToLayer("HeatHaze"));
		}

		taxiLight.range = am.taxiLightRange;
		taxiLight.intensity = 8f;
		taxiLight.cullingMask &= ~(1 << LayerMask.NameToLayer("HeatHaze"));
		taxiLight.transform.localPosition = taxiLight.transform.localPosition.SetZ(-1f);

		// Nav light references left empty in the inspector are looked up by child name here.
		// ConfigureLightsForActivity toggles them, so when they are unset this method has to run
		// first.
		if (!portNavLight) {
			portNavLight = transform.Find("PortLight").GetComponent<SpriteRenderer>();
		}
		if(!starNavLight) {
			starNavLight = transform.Find("StarbordLight").GetComponent<SpriteRenderer>();
		}
		portNavLight.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.portLightColor;
		starNavLight.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.starbordLightColor;

		portNavLight.gameObject.layer = LayerMask.NameToLayer(Utils.noLitLayer);
		starNavLight.gameObject.layer = LayerMask.NameToLayer(Utils.noLitLayer);

		// Strobe scale by weight class: Small 2, Medium 3, and any other class 4. The beacon gets
		// half of that, so 1, 1.5 or 2.
		Vector3 lightScale;
		if(am.weightClass == Enums.ThreeStepScale.Small) {
			lightScale = Vector3.one * 2f;
		} else if(am.weightClass == Enums.ThreeStepScale.Medium) {
			lightScale = Vector3.one * 3f;
		} else {
			lightScale = Vector3.one * 4f;
		}

		beaconLight.transform.localScale = Vector3.one * (lightScale.x / 2f);

		// When useSetSizesForNavLights is true, the nav lights keep their prefab scale; otherwise
		// they are reset to one.
		if(!useSetSizesForNavLights) {
			portNavLight.transform.localScale = Vector3.one;
			starNavLight.transform.localScale = Vector3.one;
		}

		for(int i = 0; i < strobes.Length; i++) {
			strobes[i].transform.localScale = lightScale;
			strobes[i].gameObject.layer = LayerMask.NameToLayer(Utils.noLitLayer);
		}

		StartCoroutine(FlashStrobeLights());
		StartCoroutine(FlashBeaconLights());
	}

	/// <summary>
	/// With double flash off, a cycle is on for strobeInterval, then dark for 1.2 s. With double
	/// flash on and an interval of 0.1 it runs on 0.05 s, off 0.1 s, on 0.1 s, off 1.2 s. The flags
	/// are checked only when a cycle starts, so a cycle in progress keeps its timing.
	/// </summary>
	IEnumerator FlashStrobeLights() {
		for(;;) {
			if(activate && strobeIsStarted && strobes.Length > 0) {
				for(int i = 0; i < strobes.Length; i++) {
					strobes[i].enabled = true;
				}

				if(useDoubleFlashOnStrobe) {
					yield return new WaitForSeconds(strobeInterval / 2f);

					for(int i = 0; i < strobes.Length; i++) {
						strobes[i].enabled = false;
					}
					yield return new WaitForSeconds(strobeInterval);

					for(int i = 0; i < strobes.Length; i++) {
						strobes[i].enabled = true;
					}
				}

				yield return new WaitForSeconds(strobeInterval);

				for (int i = 0; i < strobes.Length; i++) {
					strobes[i].enabled = false;
				}

				yield return new WaitForSeconds(1.2f);
			} else {
				// While inactive, the strobes are hidden on every pass.
				for(int i = 0; i < strobes.Length; i++) {
					strobes[i].enabled = false;
				}
			}

			// The one-frame wait keeps the idle branch from looping forever without yielding.
			yield return null;
		}
	}

	IEnumerator FlashBeaconLights() {
		for (;;) {
			if(activate && beaconIsStarted && beaconLight != null) {
				// The beacon stays dark for 0.6 s before and after each flash, so one cycle lasts
				// about 1.2 s plus beaconInterval.
				yield return new WaitForSeconds(0.6f);

				// activate is checked again because HideLights may have run during the 0.6 s wait.
				if(activate) {
					beaconLight.enabled = true;
				}

				yield return new WaitForSeconds(beaconInterval);

				beaconLight.enabled = false;

				yield return new WaitForSeconds(0.6f);
			}

			yield return null;
		}
	}

	void HideLights() {
		activate = false;
		StartStopStrobe(false);
		StartStopLandingLight(false);
		StartStopTaxi(false);
		StartStopBeacon(false);
		StartStopNavLight(false);
	}

	/// <summary>
	/// The parameter shadows the field. Passing false hides every light group, nav lights included,
	/// and returns. Actions not listed in the switch only turn on the nav lights and leave the
	/// other groups as they were.
	/// </summary>
	public void ConfigureLightsForActivity(Enums.AircraftAction aircraftAction, bool activate = true) {
		if(!activate) {
			HideLights();
			return;
		}

		this.activate = activate;
		StartStopNavLight(true);

		switch (aircraftAction) {
			case Enums.AircraftAction.Landing:
			case Enums.AircraftAction.VacateRunway:
			case Enums.AircraftAction.EnterRunway:
			case Enums.AircraftAction.Takeoff:
			case Enums.AircraftAction.Liftoff:
				StartStopStrobe(true);
				StartStopLandingLight(true);
				StartStopTaxi(true);
				StartStopBeacon(true);
				break;
			case Enums.AircraftAction.TaxiingToStand:
			case Enums.AircraftAction.Parking:
			case Enums.AircraftAction.TaxiingToRunway:
			case Enums.AircraftAction.TaxiingToDeicingStand:
			case Enums.AircraftAction.ApproachingDeicingStand:
			case Enums.AircraftAction.Deicing:
			case Enums.AircraftAction.TaxiingToHangar:
			case Enums.AircraftAction.ParkingAtHangar:
				StartStopStrobe(false);
				StartStopLandingLight(false);
				StartStopTaxi(true);
				StartStopBeacon(true);
				break;
			// The nav lights were already switched on above, so a shut-down aircraft still shows
			// them.
			case Enums.AircraftAction.ShutDown:
				StartStopStrobe(false);
				StartStopLandingLight(false);
				StartStopTaxi(false);
				StartStopBeacon(false);
				break;
			case Enums.AircraftAction.StartUp:
			case Enums.AircraftAction.PushBack:
			case Enums.AircraftAction.StartUpHangar:
			case Enums.AircraftAction.PushBackFromHangar:
				StartStopStrobe(false);
				StartStopLandingLight(false);
				StartStopTaxi(false);
				StartStopBeacon(true);
				break;
		}
	}

	/// <summary>
	/// Starting only sets the flag, and the coroutine lights the strobes at its next cycle.
	/// Stopping also hides the sprites at once instead of waiting for the coroutine.
	/// </summary>
	void StartStopStrobe(bool onOff) {
		if(onOff) {
			strobeIsStarted = true;
		} else {
			strobeIsStarted = false;

			for(int i = 0; i < strobes.Length; i++) {
				strobes[i].enabled = false;
			}
		}
	}

	void StartStopLandingLight(bool onOff) {
		// The outside-lights condition is read only when this is called; a later change has no
		// effect until the method is called again.
		if(onOff && LightController.Instance.OutsideLightsShouldBeTurnedOn) {
			for(int i = 0; i < landingLights.Length; i++) {
				landingLights[i].enabled = true;
			}
		} else {
			for (int i = 0; i < landingLights.Length; i++) {
				landingLights[i].enabled = false;
			}
		}
	}

	void StartStopBeacon(bool onOff) {
		if(onOff) {
			beaconIsStarted = true;
		} else {
			beaconIsStarted = false;
			beaconLight.enabled = false;
		}
	}

	void StartStopTaxi(bool onOff) {
		if(onOff && LightController.Instance.OutsideLightsShouldBeTurnedOn) {
			taxiLight.enabled = true;
		} else {
			taxiLight.enabled = false;
		}
	}

	void StartStopNavLight(bool onOff) {
		starNavLight.enabled = onOff;
		portNavLight.enabled = onOff;
	}
}
