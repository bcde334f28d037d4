/*
 * Sets the ball's hit-field flag the first time an object named exactly "Ball" collides here.
 */
using UnityEngine;

public class FieldCollider : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if( collision.gameObject.name == "Ball" && !BallBase.Instance.BallHitField )
        {
            BallBase.Instance.BallHitField = true;
        }
    }
}
