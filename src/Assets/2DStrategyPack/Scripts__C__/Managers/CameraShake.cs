/*
 * Shakes one or more cameras by tweening them each tick to a random offset around the first
 * camera's starting position, then snaps them all back. ShakeCam repeats every baseShakeTime until
 * StopShake; CameraEffect reaches the instance registered in Start.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraShake : MonoBehaviour {

	public Camera[] mainCamera;
	public float baseShakeDist;
	public float baseShakeTime;

	Vector3 originalPos;
	ShakeOptions shakeOption;
	bool decreaseIntensity = false;
	float decreaseStep;
	int stepCounter;

	void Awake()
	{
		originalPos = mainCamera[0].transform.position;
	}

	private void Start()
	{
		CameraEffect.CameraFX = this;
	}

	public void DoCameraShake(ShakeOptions shakeOption)
	{
		// The option's integer value scales the duration here and the distance in ShakeCam; e.g. a
		// base time of 0.05 and a value of 3 give a 0.15 s shake.
		float shakeTime = baseShakeTime * (int)shakeOption;
		this.shakeOption = shakeOption;
		InvokeRepeating("ShakeCam", 0, baseShakeTime);
		Invoke("StopShake", shakeTime);
	}

	public void DoTimedCameraShake(ShakeOptions shakeOption, float shakeTime)
	{
		this.shakeOption = shakeOption;
		InvokeRepeating("ShakeCam", 0, baseShakeTime);
		Invoke("StopShake", shakeTime);
	}

	public void DoDecreasingCameraShake(ShakeOptions shakeOption, float shakeTime)
	{
		this.shakeOption = shakeOption;
		// Chosen so the distance falls to zero at the end: with distance 1, option value 1, tick
		// 0.05 and duration 0.5, each tick subtracts 0.1, reaching zero when stepCounter is 10.
		decreaseStep = baseShakeDist * (int) shakeOption * baseShakeTime / shakeTime;
		decreaseIntensity = true;
		stepCounter = 0;
		InvokeRepeating("ShakeCam", 0, baseShakeTime);
		Invoke("StopShake", shakeTime);
	}

	void ShakeCam()
	{
		float shakeDist = baseShakeDist * (int) shakeOption;
		if (decreaseIntensity)
		{
			float currentDecrease = decreaseStep * stepCounter;
			shakeDist -= currentDecrease;
		}
		
		float random1 = Random.value;
		float random2 = Random.value;
		// Each axis offset has a magnitude between half and the full distance, never near zero: a
		// draw above 0.5 gives +0.5d to +d, otherwise -(0.5 to 1)d.
		float tx = random1 > 0.5f ? random1 * shakeDist : -(random1 + 0.5f) * shakeDist;
		float ty = random2 > 0.5f ? random2 * shakeDist : -(random2 + 0.5f) *shakeDist;
		Vector3 shakePos = new Vector3(originalPos.x + tx, originalPos.y + ty, originalPos.z);

		for (var n = 0; n < mainCamera.Length; n++)
		{
			mainCamera[n].transform.DOMove(shakePos, baseShakeTime);
		}
		stepCounter++;
	}
	void StopShake()
	{
		CancelInvoke("ShakeCam");
		for (var n = 0; n < mainCamera.Length; n++)
		{
			mainCamera[n].transform.position = originalPos;
		}
		decreaseStep = 0f;
		decreaseIntensity = false;
		// The last DOMove tweens run for baseShakeTime, so the position is reset again once they
		// have finished.
		StartCoroutine(Reposition());
	}

	System.Collections.IEnumerator Reposition()
	{
		yield return new WaitForSeconds(baseShakeTime);
		for (var n = 0; n < mainCamera.Length; n++)
		{
			mainCamera[n].transform.position = originalPos;
		}
	}

	
}

public static class CameraEffect
{
	public static CameraShake CameraFX;
	public static void Shake(ShakeOptions power)
	{
		// Does nothing until a CameraShake has registered itself in Start.
		if (CameraFX != null)
		{
			CameraFX.DoCameraShake(power);
		}
	}
}
