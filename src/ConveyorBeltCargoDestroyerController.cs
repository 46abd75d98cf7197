/*
 * Extends the conveyor belt scanner so that a scanned asset is rated, counted and shown as
 * destroyed. InteractWithAsset reports a rating and a statistic from the asset's threat level,
 * then starts AnimateCargoDestruction. That coroutine sets shouldAnimate, starts Animate and
 * clears the flag after one second. Animate plays the particle effect, jitters the base sprite and
 * detection light every frame while the flag holds, and puts both back afterwards.
 * InteractWithAsset returns true even when the asset or its model is null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ConveyorBeltCargoDestroyerController : ConveyorBeltScannerController
{
	private SpriteRenderer baseSprite;

	private Vector3 originalSpritePos;

	private ParticleSystem destructionEffect;

	private bool shouldAnimate;

	private void Awake()
	{
		base.Awake();
		baseSprite = spriteTransform.Find("Base").GetComponent<SpriteRenderer>();
		// Kept so Animate can put the base sprite back after the jitter.
		originalSpritePos = baseSprite.transform.localPosition;
		// The light starts off; Animate turns it on only during a destruction on the visible
		// floor.
		detectionLight.enabled = false;
		destructionEffect = spriteTransform.Find("DestructionEffect").GetComponent<ParticleSystem>();
	}

	public override bool InteractWithAsset(TransportableAssetController asset)
	{
		if (asset != null && asset.AssetModel != null)
		{
			int threatLevel = asset.AssetModel.threatLevel;
			// Only threat level 2 earns a positive rating (1); every other level reports 0 and
			// counts as incorrectly destroyed.
			Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.CargoCorrectlyDestroyedRating, (threatLevel == 2) ? 1 : 0);
			Singleton<StatisticsRepository>.Instance.ReportStatistic((threatLevel == 2) ? Enums.StatisticType.BaggageCorrectlyDestroyed : Enums.StatisticType.BaggageIncorrectlyDestroyed);
			StartCoroutine(AnimateCargoDestruction());
		}
		return true;
	}

	private IEnumerator AnimateCargoDestruction()
	{
		shouldAnimate = true;
		StartCoroutine(Animate());
		yield return Utils.oneSecondWait;
		// Unity's overloaded == makes this true once the object is destroyed during the wait, so
		// the flag is only written on a live object.
		if (!(this == null))
		{
			shouldAnimate = false;
		}
	}

	private IEnumerator Animate()
	{
		destructionEffect.Play();
		// The particle effect plays on every floor, but the light and beep only when this belt is
		// shown on the current floor.
		if (ShouldShowOnFloor(FloorManager.currentFloor))
		{
			detectionLight.enabled = true;
			beepAudioSource.Play();
		}
		while (shouldAnimate)
		{
			// While the time state is 0 no offset is applied and the loop just waits a frame, so
			// the jitter pauses without ending.
			if (Singleton<TimeController>.Instance.GetCurrentTimeState() == 0)
			{
				if (!shouldAnimate || this == null)
				{
					break;
				}
				yield return null;
				continue;
			}
			// The sprite offset is an absolute local position within ±0.05 on x and y, not added
			// to originalSpritePos; the light's offset is added to its original position.
			Vector3 val = new Vector3(Utils.RandomRangeF(-0.05f, 0.05f), Utils.RandomRangeF(-0.05f, 0.05f), -0.062f);
			baseSprite.transform.localPosition = val;
			detectionLight.transform.localPosition = new Vector3(originalDetectionLigthPosition.x + val.x, originalDetectionLigthPosition.y + val.y, originalDetectionLigthPosition.z);
			yield return null;
		}
		if (!(this == null))
		{
			baseSprite.transform.localPosition = originalSpritePos;
			detectionLight.transform.localPosition = originalDetectionLigthPosition;
			detectionLight.enabled = false;
			beepAudioSource.Stop();
		}
	}
}
