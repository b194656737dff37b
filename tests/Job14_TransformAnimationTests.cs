/*
 * Runs curve, bounce, lerp, pulse, rotation and follow components through fixed 0.125 s frames on
 * the engine host, then checks the transform, colour and lifetime each one leaves. Helpers add
 * each component to an inactive object, fill its fields and only then activate it, so the
 * component starts with its setup finished. Expected values are worked out from the curves and
 * speeds set here. Some components spend their first frame after activation without moving, and
 * the frame counts in those checks allow for that frame.
 */
using UnityEngine;
using Xunit;

public class Job14_TransformAnimationTests : EngineTest
{
	/// <summary>
	/// 0.125 is exact in binary floating point, so sums of frame times and the curve values built
	/// from them stay exact.
	/// </summary>
	const float Dt = 0.125f;

	/// <summary>
	/// A null curve leaves the axis unused (useCurve false), so that axis is not driven at all.
	/// </summary>
	static AnimatedTransform.CustomAnimationCurve C(AnimationCurve c) => new AnimatedTransform.CustomAnimationCurve { useCurve = c != null, animationCurve = c };
	/// <summary>
	/// Builds a per-axis animation for AnimatedTransform; any axis left null is not driven.
	/// </summary>
	static AnimatedTransform.CustomVector3Animation V(AnimationCurve x = null, AnimationCurve y = null, AnimationCurve z = null)
		=> new AnimatedTransform.CustomVector3Animation { curveX = C(x), curveY = C(y), curveZ = C(z) };
	/// <summary>
	/// Same per-axis builder for SimpleAnimationWithCurves, which has its own nested curve types,
	/// so V and C cannot be used for it.
	/// </summary>
	static SimpleAnimationWithCurves.CustomVector3Animation S(AnimationCurve x = null, AnimationCurve y = null, AnimationCurve z = null)
		=> new SimpleAnimationWithCurves.CustomVector3Animation
		{
			curveX = new SimpleAnimationWithCurves.CustomAnimationCurve { useCurve = x != null, animationCurve = x },
			curveY = new SimpleAnimationWithCurves.CustomAnimationCurve { useCurve = y != null, animationCurve = y },
			curveZ = new SimpleAnimationWithCurves.CustomAnimationCurve { useCurve = z != null, animationCurve = z },
		};

	/// <summary>
	/// Position x runs 0 to 10, scale y runs 1 to 3 and sprite alpha runs 1 to 0 over curve time 0
	/// to 1, with rotation left undriven; speed sets how fast curve time runs against game time.
	/// </summary>
	static AnimatedTransform Animated(string name, float speed, bool loop)
	{
		GameObject go = Inactive(name);
		AnimatedTransform at = go.AddComponent<AnimatedTransform>();
		at.transformToAnimate = go.transform;
		at.localPositionAnimation = V(x: AnimationCurve.Linear(0, 0, 1, 10));
		at.localEulerAnglesAnimation = V();
		at.localScaleAnimation = V(y: AnimationCurve.Linear(0, 1, 1, 3));
		at.packedSpriteAlphaAnimation = C(AnimationCurve.Linear(0, 1, 1, 0));
		at.spriteRendererToAnimate = go.AddComponent<SpriteRenderer>();
		at.animationSpeedMultiplier = speed;
		at.loop = loop;
		// Activation comes last, so the component's first run sees every field already set.
		go.SetActive(true);
		return at;
	}

	[Fact]
	public void AnimatedTransform_FollowsItsCurvesThenEndsOrLoops()
	{
		AnimatedTransform once = Animated("once", 2f, false), looped = Animated("looped", 1f, true);
		GameObject onceGo = once.gameObject;
		Transform loopT = looped.transform;

		// Two frames are 0.25 s. At speed 2 the curve time is 0.5, giving x 5, scale y 2 and alpha
		// 0.5; the speed-1 loop is at 0.25, giving x 2.5.
		EngineHost.RunFrames(2, Dt);
		Assert.Equal(5f, onceGo.transform.localPosition.x, 4);
		Assert.Equal(2f, onceGo.transform.localScale.y, 4);
		Assert.Equal(0.5f, onceGo.GetComponent<SpriteRenderer>().color.a, 4);
		Assert.Equal(2.5f, loopT.localPosition.x, 4);

		// Five frames put the speed-2 animation at curve time 1.25, past its end. It settles on
		// the final x of 10 and, since it does not loop, removes its own component.
		EngineHost.RunFrames(3, Dt);
		Assert.Null(onceGo.GetComponent<AnimatedTransform>());
		Assert.Equal(10f, onceGo.transform.localPosition.x, 4);

		// Ten frames are 1.25 s for the loop. The expected x of 1.25 is curve time 0.125, not the
		// 0.25 a plain wrap of 1.25 would give, so the check pins the loop restart to that value.
		// The implicit bool check confirms the looping component still exists.
		EngineHost.RunFrames(5, Dt);
		Assert.True(looped);
		Assert.Equal(1.25f, loopT.localPosition.x, 4);
		AssertNoErrors();
	}

	[Fact]
	public void SimpleAnimationWithCurves_LoopsOrDestroysItsObjectAtTheEnd()
	{
		GameObject a = Inactive("loop"), b = Inactive("once");
		var loop = a.AddComponent<SimpleAnimationWithCurves>();
		loop.transformToAnimate = a.transform;
		loop.localPositionAnimation = S(); loop.localScaleAnimation = S();
		loop.localEulerAnglesAnimation = S(z: AnimationCurve.Linear(0, 0, 1, 80));
		var once = b.AddComponent<SimpleAnimationWithCurves>();
		once.transformToAnimate = b.transform;
		once.localPositionAnimation = S(y: AnimationCurve.Linear(0, 0, 1, 4));
		once.localEulerAnglesAnimation = S(); once.localScaleAnimation = S();
		once.loop = false;
		// This one plays once and then destroys its whole GameObject, not just the component.
		once.destroyGameObjectAfterAnimation = true;
		a.SetActive(true); b.SetActive(true);

		// Five frames give curve time 0.5 for both objects, one frame behind the 0.625 s run: 80 ×
		// 0.5 = 40 degrees and 4 × 0.5 = 2.
		EngineHost.RunFrames(5, Dt);
		Assert.Equal(40f, a.transform.localEulerAngles.z, 3);
		Assert.Equal(2f, b.transform.localPosition.y, 4);
		// Nine frames bring curve time to 1.0, the end of the y curve.
		EngineHost.RunFrames(4, Dt);
		Assert.Equal(4f, b.transform.localPosition.y, 4);
		// The tenth frame passes the end, so the object is destroyed; the comparison with null
		// uses the engine's equality for destroyed objects.
		EngineHost.RunFrame(Dt);
		Assert.True(b == null);
		// The eleventh frame puts the loop at 1.25, wrapped to 0.25: 80 × 0.25 = 20 degrees, so
		// here the overshoot carries over.
		EngineHost.RunFrame(Dt);
		Assert.Equal(20f, a.transform.localEulerAngles.z, 3);
		AssertNoErrors();
	}

	/// <summary>
	/// Builds a ball that moves along the up axis from the given speed and position, with a floor
	/// at 0 and acceleration 10 pulling it back; bounciness is the share of height kept after each
	/// bounce.
	/// </summary>
	static Bouncing Bouncer(float speed, float position, float bounciness, bool atStart = true)
	{
		GameObject go = Inactive("ball");
		Bouncing b = go.AddComponent<Bouncing>();
		b.initialSpeed = speed; b.initialPosition = position; b.bouncingAxis = Vector3.up;
		b.bouncingPositionLimit = 0; b.acceleration = 10; b.bounciness = bounciness; b.startMoveAtStart = atStart;
		go.SetActive(true);
		return b;
	}

	[Fact]
	public void Bouncing_FallsBouncesLowerThenStops()
	{
		Bouncing b = Bouncer(5, 0, 0.5f);
		// The peak is 5² / (2 · 10) = 1.25, reached at t = 0.5 s. The first frame after activation
		// moves nothing, so five frames are needed here, not four.
		EngineHost.RunFrames(5, Dt);
		Assert.Equal(1.25f, b.transform.localPosition.y, 4);
		// After nine frames the ball is back on the floor; the tenth frame makes the bounce and
		// the eleventh shows one frame of rise.
		EngineHost.RunFrames(5, Dt);
		EngineHost.RunFrame(Dt);
		// after the bounce at t=1.125 the speed is sqrt(2 g h), h = 1.25 * 0.5
		Assert.Equal(-5f * Dt * Dt + Mathf.Sqrt(12.5f) * Dt, b.transform.localPosition.y, 4);
		// Four more seconds of shrinking bounces bring the ball to rest: it disables itself, sits
		// exactly at the floor and logs the stop message.
		EngineHost.RunSeconds(4, Dt);
		Assert.False(b.enabled);
		Assert.Equal(Vector3.zero, b.transform.localPosition);
		Assert.Contains(EngineHost.Log, e => e.message == "Stop Boucing 1");

		// a new move after the rest starts again
		b.StartMove(5);
		// StartMove works on a ball that is at rest and disabled, and it needs only four frames to
		// reach the same 1.25 peak, with no start-up frame spent.
		EngineHost.RunFrames(4, Dt);
		Assert.Equal(1.25f, b.transform.localPosition.y, 4);
	}

	[Fact]
	public void Bouncing_WithoutStartMoveAtStartWaitsForStartMove()
	{
		Bouncing b = Bouncer(5, 0, 0.5f, atStart: false);
		b.transform.localPosition = new Vector3(0, 3, 0);
		EngineHost.RunFrames(5, Dt);
		// Without startMoveAtStart the ball keeps its hand-set height of 3 through five frames.
		Assert.Equal(3f, b.transform.localPosition.y);
		// The result matches a launch from position 0 instead of the current 3, so four frames
		// reach the 1.25 peak.
		b.StartMove(5, 0);
		EngineHost.RunFrames(4, Dt);
		Assert.Equal(1.25f, b.transform.localPosition.y, 4);
	}

	[Fact]
	public void Bouncing_DroppedFromRestBouncesBack()
	{
		Bouncing b = Bouncer(0, 1.25f, 1f);
		// Dropped from 1.25 with no speed, the ball spends the start-up frame, falls for four
		// frames to the floor and bounces on the sixth at sqrt(2 · 10 · 1.25) = 5 units/s. With
		// bounciness 1 it rises at that full speed on the seventh, and it stays enabled because it
		// is still bouncing.
		EngineHost.RunFrames(7, Dt);
		Assert.True(b.enabled);
		Assert.Equal(-5f * Dt * Dt + 5f * Dt, b.transform.localPosition.y, 4);
	}

	[Fact]
	public void LerpTransforms_MoveByTheirLerpFactors()
	{
		GameObject l = Inactive("lerp");
		var lerp = l.AddComponent<LerpTransform>();
		lerp.position_To = new Vector3(10, 0, 0);
		lerp.rotation_From = Quaternion.identity;
		lerp.rotation_To = Quaternion.Euler(0, 90, 0);
		var update = l.AddComponent<LerpTransformLerpUpdate>();
		update.targetLerpPercentage = 1;
		update.lerpTimeCoef = 2;
		GameObject p = Inactive("perma");
		var perma = p.AddComponent<PermaLerpTo>();
		perma.lerpLocalRotation = perma.lerpLocalScale = true;
		GameObject n = Inactive("none");
		var alone = n.AddComponent<LerpTransformLerpUpdate>();
		l.SetActive(true); p.SetActive(true); n.SetActive(true);

		// The first frame disables the update component that has no LerpTransform and logs why.
		// The PermaLerpTo targets are set only after that frame, so the next frame is their first
		// step toward them.
		EngineHost.RunFrame(Dt);
		Assert.False(alone.enabled);
		Assert.Contains(EngineHost.Log, e => e.message == "lerpTransform is null");
		perma.lerpLocalPositionTo = new Vector3(8, 0, 0);
		perma.lerpLocalEulerAnglesTo = new Vector3(0, 80, 0);
		perma.lerpLocalScaleTo = new Vector3(3, 3, 3);
		EngineHost.RunFrame(Dt);

		// lerp value 0 -> 0.25 -> 0.4375 (factor dt * 2)
		Assert.Equal(4.375f, l.transform.localPosition.x, 4);
		// Rotation follows the same lerp value: 0.4375 × 90 = 39.375 degrees about y.
		Assert.Equal(39.375f, l.transform.localEulerAngles.y, 2);
		// factor dt * 5 for position and scale, dt * 1 for rotation
		Assert.Equal(5f, p.transform.localPosition.x, 4);
		// Position: 8 × 0.625 = 5. Scale: 1 + 2 × 0.625 = 2.25. Rotation: 80 × 0.125 = 10.
		Assert.Equal(2.25f, p.transform.localScale.z, 4);
		Assert.Equal(10f, p.transform.localEulerAngles.y, 2);

		// Setting lerpValue past 1 clamps it to 1 and moves the transform at once, with no frame
		// run.
		lerp.lerpValue = 1.5f;
		Assert.Equal(1f, lerp.lerpValue);
		Assert.Equal(10f, l.transform.localPosition.x, 4);
	}

	[Fact]
	public void RescaleLoop_PulsesPausesAndRestoresOnDestroy()
	{
		GameObject go = Inactive("pulse");
		go.transform.localScale = new Vector3(2, 2, 2);
		var r = go.AddComponent<RescaleLoop>();
		r.durationAnimLoop = 1; r.durationPause = 0.5f; r.targetScaleCoef = 3;
		go.SetActive(true);
		// The scale a quarter of the way up the sine from 2 to 2 × 3 = 6.
		float quarter = 2 + 4 * Mathf.Sin(Mathf.PI / 4);

		// Two frames give the quarter point and the third frame gives the full 6, so the pulse
		// advances one eighth of a sine turn per 0.125 s frame.
		EngineHost.RunFrames(2, Dt);
		Assert.Equal(quarter, go.transform.localScale.x, 4);
		EngineHost.RunFrame(Dt);
		Assert.Equal(6f, go.transform.localScale.y, 4);
		// By frame 12 the scale is back at exactly 2.
		EngineHost.RunFrames(9, Dt);
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
		// Twelve frames are the 1 s loop plus the 0.5 s pause, so frame 14 repeats the quarter
		// value of frame 2.
		EngineHost.RunFrames(2, Dt);
		Assert.Equal(quarter, go.transform.localScale.z, 4);
		EngineHost.RunFrame(Dt);
		// Destroying the component mid-pulse returns the object to its original scale of 2 by the
		// next frame.
		Object.Destroy(r);
		EngineHost.RunFrame(Dt);
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
	}

	[Fact]
	public void RotateAroundAxisAndSmooth3DFollow_TurnAndFollowOverFrames()
	{
		GameObject local = Inactive("local"), world = Inactive("world"), follower = Inactive("cam");
		var rl = local.AddComponent<RotateAroundAxis>();
		rl.degreesPerSecond = 90;
		world.transform.localRotation = Quaternion.Euler(90, 0, 0);
		var rw = world.AddComponent<RotateAroundAxis>();
		rw.degreesPerSecond = 90; rw.rotateLocaly = false;
		GameObject target = new GameObject("target");
		target.transform.position = new Vector3(10, 5, 7);
		follower.transform.position = new Vector3(0, 0, -10);
		follower.AddComponent<Smooth3DFollow>().target = target.transform;
		local.SetActive(true); world.SetActive(true); follower.SetActive(true);

		// x closes a quarter of the gap to the target's 10 on each frame (2.5, then 4.375), y
		// already sits at the target's 5, and z stays at -10.
		EngineHost.RunFrames(2, Dt);
		Assert.Equal(4.375f, follower.transform.position.x, 4);
		Assert.Equal(5f, follower.transform.position.y, 4);
		Assert.Equal(-10f, follower.transform.position.z, 4);

		EngineHost.RunFrames(2, Dt);
		// With rotateLocaly false the object spins about the world up axis: 90°/s for 0.5 s puts
		// 45° on the left of its starting tilt.
		Assert.True(Quaternion.Angle(Quaternion.AngleAxis(45, Vector3.up) * Quaternion.Euler(90, 0, 0), world.transform.rotation) < 0.01f);
		// SetRotation caps the speed at 360 degrees per second and uses only the direction of the
		// axis, not its length of 2.
		rl.SetRotation(1000, new Vector3(0, 0, 2));
		Assert.Equal(360f, rl.degreesPerSecond);
		EngineHost.RunFrame(Dt);
		// The local rotator keeps its earlier 45° about up and adds 360 × 0.125 = 45° about its
		// own forward axis, which multiplies on the right.
		Quaternion expected = Quaternion.AngleAxis(45, Vector3.up) * Quaternion.AngleAxis(45, Vector3.forward);
		Assert.True(Quaternion.Angle(expected, local.transform.rotation) < 0.01f);
	}
}
