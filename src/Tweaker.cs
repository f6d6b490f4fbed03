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
	#endregion

	#region Lifecycle
	
	// Use this for initialization
	private void Start () {
		
		Transform body = transform.FindChild("Body");
		Transform stone = body.FindChild("Stone");
		
		if (addSymmetricRotation) {
			int sectorRotations = UnityEngine.Random.Range(0, 6);
			body.transform.rotation = UnityEngine.Quaternion.Euler(270, sectorRotations*60, 0);
		}
		
		TweakRotationNow();
		transform.localScale = new Vector3(
			UnityEngine.Random.Range(1-scaleFudge,1+scaleFudge),
			UnityEngine.Random.Range(1-scaleFudge,1+scaleFudge),
			UnityEngine.Random.Range(1-scaleFudge,1+scaleFudge)
		);
		Material material = body.renderer.materials[materialIndex];
		material.color = Color.Lerp(lowColor, highColor, UnityEngine.Random.value);
		
		material.mainTextureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
		material.SetTextureOffset("_BumpMap", material.mainTextureOffset);
		
		if (stone != null) {
			material = stone.renderer.materials[materialIndex];
			material.mainTextureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
			stone.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
		}
		
	}
	
	// Update is called once per frame
	private void Update () {
		
		float rotationDistance = Quaternion.Angle(transform.rotation, targetRotation);
		if (rotationDistance > 0.01f) {
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, localDeltaTime * rotationSpeed);
		}
		else {
			transform.rotation = targetRotation;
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
		targetRotation = Quaternion.Euler(0, UnityEngine.Random.Range(-angleFudge, angleFudge), 0);
		
		if (instant) {
			transform.rotation = targetRotation;
		}
	}
	#endregion
}
