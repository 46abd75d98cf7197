/*
 * Lights the child objects one at a time in order, producing a running light sequence while global
 * lights are activated. Awake collects the children and disables them all. Awake also sets the
 * per-step delay to baseSpeed divided by (children minus one): with 5 children and baseSpeed 1,
 * each step lasts 0.25 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunwayGuideLightManager : MonoBehaviour {
	WaitForSeconds speed = new WaitForSeconds(0.02f);

	GameObject[] guideLightList;

	public int reilFrequencey = 8;

	public float baseSpeed = 1f;

	void Awake(){
		guideLightList = new GameObject[transform.childCount];

		for(int i = 0; i < transform.childCount; i++){
			guideLightList[i] = transform.GetChild(i).gameObject;
			Utils.AttemptEnableDisableGameObject(guideLightList[i], false);
		}

		speed = new WaitForSeconds(baseSpeed / (guideLightList.Length - 1));
	}

	void OnEnable(){
		StartCoroutine(RunGuideLights());
	}

	void OnDisable(){
		StopAllCoroutines();
	}

	IEnumerator RunGuideLights(){
		yield return null;
		
		int countCycles = 0;

		while(true){
			if(LightController.Instance.lightsActivated){
				// The last child is included only when countCycles equals reilFrequencey, so with
				// 8 it lights once every 9 cycles.
				for(int i = 0; i < guideLightList.Length - (countCycles == reilFrequencey ? 0 : 1); i++){
					Utils.AttemptEnableDisableGameObject(guideLightList[i], true);
					yield return speed;
					Utils.AttemptEnableDisableGameObject(guideLightList[i], false);
                }

				countCycles++;
				if(countCycles > reilFrequencey){
					countCycles = 0;
                }
			}

            // Yields every frame so the loop keeps waiting without blocking while lights are off.
            yield return null;
		}
	}
}
