/*
 * Randomly jitters a light, choosing what to vary by the GameObject's exact name. A point light
 * has its range nudged and a directional light its intensity, each by steps of up to ±rangeNum,
 * while being held between minRange and maxRange.
 */
using UnityEngine;

public class LightScaleManager : MonoBehaviour {
    public float timerLimitDirectional = 0.1f;
    public float rangeNum;
    private float timerLimit = 0.1f;
    private float timer;

    public float minRange;
    public float maxRange;

    // Update is called once per frame
    void Update() {
        if(name == "Point light") {
            ScaleLight();
        }

        if(name == "Directional light") {
            DirectionalLight();
        }
    }

    void DirectionalLight() {
        timer += Time.deltaTime;

        // Each cycle lasts twice timerLimitDirectional. The first half sets intensity to 0.0001
        // before the bounds check below, and the second half takes random steps.
        if(timer < timerLimitDirectional) {
            GetComponent<Light>().intensity = 0.0001f;
        }
        if(timer >= timerLimitDirectional) {
            if(GetComponent<Light>().intensity > minRange && GetComponent<Light>().intensity < maxRange) {
                float rangeDif = Random.Range(-rangeNum, rangeNum);
                GetComponent<Light>().intensity += rangeDif;
            }
            if(timer >= timerLimitDirectional * 2) {
                timer = 0;
            }
        }

        // A value outside the bounds is reset one unit inside them, so a minRange of 2 gives 3.
        if(GetComponent<Light>().intensity < minRange) {
            GetComponent<Light>().intensity = minRange + 1;
        }
        if(GetComponent<Light>().intensity > maxRange) {
            GetComponent<Light>().intensity = maxRange - 1;
        }
    }

    void ScaleLight() {
        timer += Time.deltaTime;

        // check if time is greate or equal to timer limit && the light is not min range and not max range
        if(timer >= timerLimit) {
            // Steps happen at most once per timerLimit seconds, and the timer restarts only when a
            // step is taken.
            if(GetComponent<Light>().range > minRange && GetComponent<Light>().range < maxRange) {
                float rangeDif = Random.Range(-rangeNum, rangeNum);
                GetComponent<Light>().range += rangeDif;
                timer = 0;
            }
        }

        if(GetComponent<Light>().range < minRange) {
            GetComponent<Light>().range = minRange + 1;
        }
        if(GetComponent<Light>().range > maxRange) {
            GetComponent<Light>().range = maxRange - 1;
        }
    }
}
