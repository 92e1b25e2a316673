/*
 * Scrolls a row of fields left at speed units per second in an endless coroutine. Once the
 * leftmost field has moved a full fieldWidth off, it is moved to the right end, the fields array
 * is rotated to keep it ordered left to right, and onSwap is called with the moved field. Reset
 * restores the positions and order captured in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FieldMover : MonoBehaviour {
	public GameObject[] fields;
    public int alpha = 255;
    public float fieldWidth = 2048;
	public float speed = 600;
    public float koeff = 1;

    private Dictionary<GameObject, Vector3> basicPositions = new Dictionary<GameObject, Vector3>();
	private Dictionary<GameObject, int> basicIndex = new Dictionary<GameObject, int>();

    public Action<GameObject> onSwap;

	/// <summary>
	/// Add throws if a field appears twice. The 0 to 255 alpha maps to sprite alpha, so 128 gives
	/// about 0.5.
	/// </summary>
	void Awake ()
    {
		for (int i = 0; i < fields.Length; i++) {
			var field = fields[i];
			basicPositions.Add(field, field.transform.localPosition);
			basicIndex.Add(field, i);

            Color color = field.GetComponent<SpriteRenderer>().color;
            color.a = alpha / 255f;
            field.GetComponent<SpriteRenderer>().color = color;
		}
	}

	public void Reset ()
    {
		foreach(var go in basicPositions.Keys)
        {
			go.transform.localPosition = basicPositions[go];
			fields[basicIndex[go]] = go;
		}
	}
	
	public void Start () {
		Play();
        Game.instance.animationController.Register(this);
	}

    /// <summary>
    /// Stops first so repeated calls never run two movers at once.
    /// </summary>
    public void Play()
    {
        Stop();
        StartCoroutine(Begin());
    }

    public void Stop()
    {
        StopAllCoroutines();
    }

	public void Pause () {
	}

    private IEnumerator Begin()
    {
        while (true)
        {
            float dt = Time.deltaTime;
            Move(dt);
            yield return null;
        }
    }

    private void Move(float dt)
    {
        var shiftOnThisStep = dt * speed;

        var offset = new Vector3(shiftOnThisStep, 0, 0);

        var shouldSwap = false;
        for (int i = 0; i < fields.Length; i++)
        {
            var field = fields[i];

            var position = field.transform.localPosition;
            position -= offset;

            if (i == 0)
            {
                // Only field 0 is tested, which relies on the array staying ordered. At 600 units
                // per second and 30 fps, each frame shifts 20 units.
                shouldSwap = position.x <= -fieldWidth;
            }

            field.transform.localPosition = position;
        }

        if (shouldSwap)
        {
            // Placed one fieldWidth after the last field, before the rotation makes it the last
            // entry.
            var shifted = fields[fields.Length - 1].transform.localPosition + new Vector3(fieldWidth, 0, 0);
            fields[0].transform.localPosition = shifted;
        }

        if (shouldSwap)
        {
            var first = fields[0];
            for (var i = 0; i < fields.Length - 1; i++) fields[i] = fields[i + 1];
            fields[fields.Length - 1] = first;
            if (onSwap != null) onSwap(first);
        }
    }
}
