/*
 * Keeps sets of registered Animators and FieldMovers and freezes or resumes them together; pausing
 * and unpausing touch only the field movers. StopAll saves each animator's speed before setting it
 * to zero. StartAll restores only speeds saved that way, so animators resume only after a StopAll.
 * Both first drop destroyed entries.
 */
using UnityEngine;
using System.Collections.Generic;

// manages all animations
public class AnimationController : MonoBehaviour
{
[HideInInspector]
public HashSet<Animator> animators = new HashSet<Animator>();
[HideInInspector]
public HashSet<FieldMover> fieldMovers = new HashSet<FieldMover>();

/// <summary>
/// Speeds saved by StopAll, keyed by animator; calling StopAll twice in a row overwrites them with
/// zero.
/// </summary>
Dictionary<Animator, float> values = new Dictionary<Animator, float>();

public void Register(Animator animator)
{
animators.Add(animator);
}

public void Register(FieldMover mover)
{
fieldMovers.Add(mover);
}

public void StopAll()
{
removeDeleted();
foreach (Animator animator in animators)
{
values[animator] = animator.speed;
animator.speed = 0;
}
foreach (FieldMover mover in fieldMovers)
{
mover.Stop();
}
}

public void PauseAll()
{
foreach (FieldMover mover in fieldMovers)
{
mover.Stop();
}
}

public void UnpauseAll()
{
foreach (FieldMover mover in fieldMovers)
{
mover.Start();
}
}

public void StartAll()
{
removeDeleted();
foreach (Animator animator in animators)
if (values.ContainsKey(animator))
animator.speed = values[animator];

foreach (FieldMover mover in fieldMovers)
{
mover.Start();
}
}

/// <summary>
/// Builds new sets without entries that compare equal to null, which Unity reports for destroyed
/// objects, instead of removing from the sets while iterating them.
/// </summary>
void removeDeleted()
{
HashSet<Animator> newAni = new HashSet<Animator>();
HashSet<FieldMover> newFM = new HashSet<FieldMover>();
foreach (Animator item in animators)
if (item != null)
newAni.Add(item);

foreach (FieldMover item in fieldMovers)
if (item != null)
newFM.Add(item);

animators = newAni;
fieldMovers = newFM;
}
}
