/*
 * Each frame shrinks the object as it moves horizontally away from world x = 0, since tempVec
 * keeps its y and z.
 */
using UnityEngine;

public class ModeButton : MonoBehaviour {

    Vector3 tempVec;
    float distanceFromCenter;
    Vector3 vecOne = Vector3.one;
    Vector3 vecZero = Vector3.zero;

    [HideInInspector]
    float ScaleFactor = 10f;

    void Update()
    {
        tempVec = this.transform.position;
        tempVec.x = 0;
        distanceFromCenter = Vector3.Distance(this.transform.position, tempVec);
        
        // With ScaleFactor 10, an object 2.5 units off center gets scale 0.75; past 5 units the
        // scale keeps its last value.
        if (distanceFromCenter <= ScaleFactor / 2)
        {
            tempVec = Vector3.Lerp(vecOne, vecZero, distanceFromCenter / ScaleFactor);
            this.transform.localScale = tempVec;
        }
    }
}
