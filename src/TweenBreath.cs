/*
 * Pulses the scale around its starting value by amp on every axis, one full sine cycle every
 * duration seconds.
 */
using UnityEngine;

public class TweenBreath : MonoBehaviour {
    private Vector3 initScale;

    public float amp = 0.1f;

    public float duration = 1f;

    private void Start() {
        initScale = transform.localScale;
    }

    private void Update() {
        transform.localScale = initScale + Vector3.one * Mathf.Sin(Time.time * Mathf.PI * 2f / duration) * amp;
    }
}
