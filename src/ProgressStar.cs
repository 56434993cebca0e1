/*
 * Switches a star graphic between lit and unlit, or among several states, by enabling one child
 * Image at a time, and shows an optional particle effect when the star is lit. TryInit finds the
 * children only once, when they are first needed, so the public setters also work if they are
 * called before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressStar : MonoBehaviour
{
	/// <summary>
	/// Child Images in hierarchy order, inactive ones included: index 0 is the lit star, index 1
	/// the unlit one, and index 2 also starts disabled.
	/// </summary>
	private Image[] starOnOff;

	private GameObject particleEffect;

	public bool hasStars = true;

	private void Awake()
	{
		this.TryInit();
	}

	private void TryInit()
	{
		if (this.starOnOff == null)
		{
			this.starOnOff = base.gameObject.GetComponentsInChildren<Image>(true);
			if (this.starOnOff.Length >= 1)
			{
				this.starOnOff[0].enabled = true;
			}
			if (this.starOnOff.Length >= 2)
			{
				this.starOnOff[1].enabled = false;
			}
			if (this.starOnOff.Length >= 3)
			{
				this.starOnOff[2].enabled = false;
			}
		}
		// Searches for a UIParticleScaler first, then a ParticleScaler, and hides the object found
		// until SetStarOn(true); with hasStars false, no effect is searched for.
		if (this.particleEffect == null && this.hasStars)
		{
			UIParticleScaler uiScaler = base.gameObject.GetComponentInChildren<UIParticleScaler>(true);
			if (uiScaler == null)
			{
				ParticleScaler scaler = base.gameObject.GetComponentInChildren<ParticleScaler>(true);
				if (scaler == null)
				{
					Debug.LogError("Missing particle effect on the stars - could not find UIParticleScaler or ParticleScaler");
				}
				else
				{
					this.particleEffect = scaler.gameObject;
					this.particleEffect.SetActive(false);
				}
			}
			else
			{
				this.particleEffect = uiScaler.gameObject;
				this.particleEffect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Needs at least two child Images and sets Images 0 and 1 to opposite states.
	/// </summary>
	public void SetStarOn(bool bOn)
	{
		this.TryInit();
		this.starOnOff[0].enabled = bOn;
		this.starOnOff[1].enabled = !bOn;
		if (this.particleEffect != null)
		{
			this.particleEffect.SetActive(bOn);
		}
	}

	public void SetColor(Color color)
	{
		this.starOnOff[1].color = color;
	}

	/// <summary>
	/// Enables only the Image at nIndex; an index outside the array disables all of them.
	/// </summary>
	public void SetOnMultiWay(int nIndex)
	{
		this.TryInit();
		for (int i = 0; i < this.starOnOff.Length; i++)
		{
			if (i == nIndex)
			{
				this.starOnOff[i].enabled = true;
			}
			else
			{
				this.starOnOff[i].enabled = false;
			}
		}
	}
}
