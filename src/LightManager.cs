/*
 * Switches the scene between an on-fire look, with the light off and emissive materials, and a
 * default look. SetOff starts a per-frame fade of the light back to intensity 4, which stops once
 * 4 is reached exactly.
 */
using UnityEngine;

public class LightManager : MonoBehaviour 
{
	public Light mainLight;
	public Renderer[] rends;
	public Material[] normalMats;
	public Material[] emissiveMats;
	public float fadeSpeed;
	bool _setOff;

	public void SetOff()
	{
		_setOff = true;
	}

	public void SetToDefault()
	{
		if(mainLight.intensity == 4)
		{
			_setOff = false;
			return;
		}
		
		mainLight.intensity = Mathf.MoveTowards(mainLight.intensity, 4, fadeSpeed * Time.deltaTime);
		for (int i = 0; i < rends.Length; i++)
		{
			// Material arrays are indexed by renderer, so each must be at least as long as rends.
			rends[i].material = normalMats[i];
			DynamicGI.UpdateMaterials(rends[i]);
		}
	}

	public void SetToOnFire()
	{
		mainLight.intensity = 0;
		for (int i = 0; i < rends.Length; i++)
		{
			rends[i].material = emissiveMats[i];
		DynamicGI.UpdateMaterials(rends[i]);
		}
	}

	void Update()
	{
		if(_setOff == true)
			SetToDefault();
	}
}
