/*
 * Gives each tile a randomised look once at Start, then keeps the body turning toward a target
 * rotation. TweakRotation picks a new target by yawing the saved base rotation by up to angleFudge
 * degrees either way. The new target is applied at once or reached gradually by Update.
 */
using System;
using UnityEngine;

public class Tweaker : BaseBehavior {
	
	#region Control
	
	public float angleFudge = 3.0f;
	public float scaleFudge = 0.05f;
	public int materialIndex = 0;
	public float rotationSpeed = 2.0f;
	public bool addSymmetricRotation = true;
	public Color lowColor;
	public Color highColor;
	#endregion
	
	#region Attributes
	
	private Quaternion targetRotation = Quaternion.identity;
	private Transform body;
	private Quaternion bodyRotation;
	#endregion

	#region Lifecycle
	
	// Use this for initialization
	private void Start () {
		
		body = transform.FindChild("Body");
		Transform stone = body.FindChild("Stone");
		
		if (addSymmetricRotation) {
			// The int Range excludes 6, so this picks one of six 60-degree turns.
			int sectorRotations = UnityEngine.Random.Range(0, 6);
			body.transform.rotation = UnityEngine.Quaternion.Euler(270, sectorRotations*60, 0);
		}
		// Saved after the sector turn, so later tweaks jitter around it rather than drift.
		bodyRotation = body.localRotation;
		
		TweakRotationNow();
		// Each axis scales within 1 ± scaleFudge, which is 0.95 to 1.05 by default.
		transform.localScale = new Vector3(
			UnityEngine.Random.Range(1-scaleFudge,1+scaleFudge),
			UnityEngine.Random.Range(1-scaleFudge,1+scaleFudge),
			UnityEngine.Random.Range(1-scaleFudge,1+scaleFudge)
		);
		Material material = body.renderer.materials[materialIndex];
		material.color = Color.Lerp(lowColor, highColor, UnityEngine.Random.value);
		
		material.mainTextureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
		// The bump map shares the main texture's offset so both stay aligned.
		material.SetTextureOffset("_BumpMap", material.mainTextureOffset);
		
		// The Stone child is optional; when present, it gets its own texture offset and a random
		// spin.
		if (stone != null) {
			material = stone.renderer.materials[materialIndex];
			material.mainTextureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
			stone.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
		}
		
	}
	
	// Update is called once per frame
	private void Update () {
		
		float rotationDistance = Quaternion.Angle(body.localRotation, targetRotation);
		// Within 0.01 degrees the rotation snaps to the target, since Slerp alone would only
		// approach it.
		if (rotationDistance > 0.01f) {
			body.localRotation = Quaternion.Slerp(body.localRotation, targetRotation, localDeltaTime * rotationSpeed);
		}
		else {
			body.localRotation = targetRotation;
		}
	}
	#endregion
	#region Control Methods
	
	public void TweakRotationGradually () {
		TweakRotation(false);
	}
	
	public void TweakRotationNow () {
		TweakRotation(true);
	}
	#endregion
	#region Worker Methods
	
	protected void TweakRotation (bool instant) {
		targetRotation = Quaternion.Euler(0, UnityEngine.Random.Range(-angleFudge, angleFudge), 0) * bodyRotation;
		
		if (instant) {
			body.localRotation = targetRotation;
		}
	}
	#endregion
}
