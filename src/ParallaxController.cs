/*
 * Drives layered scrolling from one speed value. The ground moves at five times that speed, each
 * top background at the speed times its koeff, and each cloud at its own base speed plus the speed
 * times its koeff.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallaxController : MonoBehaviour {
    [SerializeField]
    public FieldMover _ground;
    [SerializeField]
    public List<FieldMover> _topBackgrounds;
    [SerializeField]
    public List<FieldMover> _clouds;

    public static ParallaxController main = null;

    public Dictionary<FieldMover, float> basicValues = new Dictionary<FieldMover,float>();

    void Awake () {
        main = this;
        // Base cloud speeds are captured before SetMoveSpeed(0f) runs, so clouds keep drifting at
        // their base speed. A cloud listed twice makes Dictionary.Add throw.
        foreach (var cloud in _clouds)
        {
            basicValues.Add(cloud, cloud.speed);
        }
        SetMoveSpeed(0f);
    }

    public void SetMoveSpeed(float speed)
    {
        _ground.speed = speed * 5f;

        foreach (var topBackground in _topBackgrounds)
        {
            topBackground.speed = speed * topBackground.koeff;
        }

        foreach (var cloud in _clouds)
        {
            // For example, a cloud with base speed 0.2 and koeff 0.5 moves at 1.2 when the speed
            // is 2.
            cloud.speed = basicValues[cloud] + speed * cloud.koeff;
        }
    }
}
