using UnityEngine;

/// <summary>
/// A HUD indicator of an artifact that reacts to an anomaly: the artifact's icon pulses, faster the
/// stronger the reaction, until StopAnimation.
/// </summary>
public class UIArtifactIndicatorButton : UICustomButton
{
	/// <summary>Pulses per second at full reaction.</summary>
	private const float MaxPulseFrequency = 4f;

	public ArtifactItem Artifact;

	private bool bAnimating;
	private float pulsePhase;

	protected override void Awake()
	{
		base.Awake();
		DynamicIconSubFolder = "Items";
	}

	/// <summary>Shows the artifact and starts pulsing with its reaction.</summary>
	public void Configure(ArtifactItem artifact)
	{
		if (Artifact != artifact)
		{
			Artifact = artifact;
			DynamicIcon = artifact.IconName;
		}
		bAnimating = true;
	}

	public void StopAnimation()
	{
		bAnimating = false;
		pulsePhase = 0f;
		Icon.alpha = 1f;
	}

	private void Update()
	{
		if (!bAnimating || Artifact == null)
		{
			return;
		}
		pulsePhase += Time.deltaTime * MaxPulseFrequency * Mathf.Clamp01(Artifact.CurrentReactionState);
		Icon.alpha = 0.5f + 0.5f * Mathf.Cos(pulsePhase * 2f * Mathf.PI);
	}
}
