/*
 * Spins the attached object about its own z axis each frame.
 */
using System;
using UnityEngine;

[Serializable]
public class RotateMeshZ20 : MonoBehaviour {
    public RotateMeshZ20() {
    }
    public virtual void Start() {
    }
    public virtual void Update() {
        // Scaling by deltaTime gives 0.1 degrees per second at any frame rate.
        this.transform.Rotate(0.0f, 0.0f, 0.1f * Time.deltaTime);
    }
    public virtual void Main() {
    }
}
