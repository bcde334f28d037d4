/*
 * Spins the attached object about its own z axis each frame.
 */
using System;
using UnityEngine;

[Serializable]
public class RotateMeshZ2 : MonoBehaviour {
    public RotateMeshZ2() {
    }
    public virtual void Start() {
    }
    public virtual void Update() {
        // Scaling by deltaTime gives 0.001 degrees per second at any frame rate.
        this.transform.Rotate(0.0f, 0.0f, 0.001f * Time.deltaTime);
    }
    public virtual void Main() {
    }
}
